/*
 * Enumerations for mesh buffers, creation, file formats, grouping, primitives and source builds.
 * Several members are aliases that share another member's value, so comparing or switching on them
 * cannot tell an alias from its target.
 */
namespace FENREVIA.Content.Mesh
{
    public enum MeshBufferType
    {
        GroupBuffer = 0,
        TriangleBuffer,
        // names the game uses
        OPTIMIZED = GroupBuffer,
        STATIC = GroupBuffer,
        Unified = GroupBuffer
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
        FBX,
        Xnb,
        // names the game uses for the compiled XNA model
        XNA_PIPELINE = Xnb,
        XNA_MODEL = Xnb,
        /// <summary>
        /// XNA_PIPELINE, XNA_MODEL and CUSTOM all equal Xnb (6), so any test against Xnb also
        /// matches them.
        /// </summary>
        CUSTOM = Xnb
    }

    public enum MeshGroupType
    {
        SingleGroup = 0,
        MultiGroup,
        // names the game uses
        ONLY_ONE_GROUP = SingleGroup,
        SINGLEPASS_RENDER = MultiGroup,
        Streaming = MultiGroup,
        /// <summary>
        /// ONLY_ONE_GROUP is 0, while the other three aliases are 1, so Static compares equal to
        /// MultiGroup.
        /// </summary>
        Static = MultiGroup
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
        /// <summary>
        /// These values differ from MeshFileFormat: OBJ is 0 here but 2 there, so casting one enum
        /// to the other changes the format.
        /// </summary>
        OBJ = 0,
        MS3D,
        DMF,
        PRIMITIVE
    }
}
