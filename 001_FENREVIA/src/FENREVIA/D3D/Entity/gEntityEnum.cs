namespace FENREVIA.D3D.Entity
{
  
    public enum EntityCustomEffectMode 
    {
        Exclusive = 0,          //Ignores entity property EntityEffectType
        BeforeDefaultEffect,
        AfterDefaultEffect,
        // names the game uses
        PURE_EFFECT = Exclusive,
        NORMAL_RENDER = Exclusive,
        UseCompleteCustomEffect = Exclusive
    }

    /// <summary>
    /// Unknown is last, so adding members before it changes its value.
    /// </summary>
    public enum EntityType
    {
        BHVWorld = 0,           //mesh Scene
        Model,                  //mesh:terrrain, A3D file, or bsp        
        Billboard,              //effect as texture - constant render
        Quad,                   // 2d plane
        Trail,                  // ex - comet trail on exp
        Particles,              //effect particles - full screen  = frame buffer
        SkyBox,                 //xyz model on a cube texture ->custom shaders - not in lod
        SkySphere,
        Line,                   //stretched from p1 to p2, can be dotted or solid, attached to ent or staged
        Dummy,                  //a pivot, no mesh, container for children 
        Unknown
    }
    
    /// <summary>
    /// There is no explicit start, so AxisAlignedBoundingSphere is zero and is the default.
    /// </summary>
    public enum FrustumCullingType
    {
        AxisAlignedBoundingSphere,
        AxisAlignedBoundingBox,
        Position,
        // names the game uses
        UseSphere = AxisAlignedBoundingSphere,
        BOUNDSPHERE = AxisAlignedBoundingSphere,
        HARD = AxisAlignedBoundingBox
    }

    public enum TransparentSortType
    {
        DistanceToCamera = 0,     //default Painter's sort distance back to front
        EntityXAxisAscending,      //sort transparent entities by fixed xyz order
        EntityXAxisDescending,
        EntityYAxisAscending,
        EntityYAxisDescending,
        EntityZAxisAscending,
        EntityZAxisDescending,
        // name the game uses
        AutoSort = DistanceToCamera
    }
}
