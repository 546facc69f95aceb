using System.IO;

namespace FENREVIA.Helper
{
    // File path and file text helpers; paths may use '/' or '\'.
    public static class IO
    {
        public static string GetFileNameFromFilePath(string pFilePath, bool pWithExtension)
        {
            string name = pFilePath.Substring(pFilePath.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
            if (pWithExtension) return name;
            int dot = name.LastIndexOf('.');
            return (dot < 0) ? name : name.Substring(0, dot);
        }

        // the folder part with its trailing separator ("" when there is none)
        public static string GetFilePathFromURI(string pURI)
        {
            return pURI.Substring(0, pURI.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
        }

        public static string ChangeExtensionName(string pFilePath, string pExtension)
        {
            return Path.ChangeExtension(pFilePath, pExtension);
        }

        public static string[] ReadAllTextLinesFromFile(string pFilePath)
        {
            return File.ReadAllLines(pFilePath);
        }

        public static byte[] StreamToBytes(Stream pStream)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                pStream.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
