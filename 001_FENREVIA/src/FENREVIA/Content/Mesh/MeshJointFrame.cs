/*
 * Holds one joint's pose for one animation frame: position and rotation vectors plus two matrices,
 * defaulting to zero and identity. The public properties are read-only, while loaders write
 * through internal aliases.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace FENREVIA.Content.Mesh
{
       public class MeshJointFrame
       {

           internal Vector3 _position = Vector3.Zero;
           internal Vector3 _rotation = Vector3.Zero;
           internal Matrix _finalMatrix = Matrix.Identity;
           internal Matrix _rotationMatrix = Matrix.Identity;

           public Vector3 Position { get { return _position; } }
           public Vector3 Rotation { get { return _rotation; } }
           public Matrix FinalMatrix { get { return _finalMatrix; } }
           public Matrix RotationMatrix { get { return _rotationMatrix; } }

           public MeshJointFrame()
           {
           }
          


           //  the names the OBJ loader uses
           internal Vector3 rotation { get { return _rotation; } set { _rotation = value; } }
           internal Vector3 translation { get { return _position; } set { _position = value; } }

           //  the names the MS3D loader uses
           internal ref Vector3 TranslationFrame { get { return ref _position; } }
           internal ref Vector3 RotationFrame { get { return ref _rotation; } }
           /// <summary>
           /// Writes go to _finalMatrix, which is exposed as FinalMatrix, not to _rotationMatrix.
           /// </summary>
           internal Matrix FRotationMatrix { get { return _finalMatrix; } set { _finalMatrix = value; } }
           internal Matrix FInvRotationMatrix = Matrix.Identity;
       }
}
