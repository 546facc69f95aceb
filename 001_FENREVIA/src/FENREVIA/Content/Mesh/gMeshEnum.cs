namespace FENREVIA.Content.Mesh
{
    public enum MeshBufferType
    {
        GroupBuffer = 0,
        TriangleBuffer
    }

    public enum MeshCreationType
    {
        GroupMesh = 0,
        TriangleMesh
    }

    public enum MeshFileFormat
    {
        A3DS = 0,
        X,
        OBJ,
        MS3D,
        DMF,
        FBX
    }

    public enum MeshGroupType
    {
        SingleGroup = 0,
        MultiGroup
    }

    public enum MeshPrimitiveType
    {
        Cube = 0,
        Pyramid,
        Sphere,
        Dome,
        Torus,
        Quad
    }

    public enum MeshSourceFileBuild
    {
        Text = 0,
        Binary,
        Primitive,
        Compiled
    }

    public enum MeshSourceFileFormat
    {
        OBJ = 0,
        MS3D,
        DMF,
        PRIMITIVE
    }
}
