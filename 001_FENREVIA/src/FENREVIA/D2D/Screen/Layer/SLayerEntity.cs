namespace FENREVIA.D2D.Screen.Layer
{
    public class SLayerEntity
    {
        internal uint ZU000000020 = 0;          //  UID
        internal string ZU000000065 = "";       //  name
        internal bool ZU000000106 = false;      //  destroyed
        internal bool ZU000000185 = true;       //  visible


        internal SLayerEntity()
        {
        }

        internal void Release()
        {
            ZU000000106 = true;
        }

    }//  end class

}//  end namespace
