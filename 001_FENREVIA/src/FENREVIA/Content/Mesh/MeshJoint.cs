/*
 * Holds one skeleton joint: its flag, name, parent index, root marker and one MeshJointFrame per
 * animation frame. Both constructors start with flag -1, parent -1 and root set; the parameterless
 * one gives a single frame named RootJoint, while the other gives framesCount frames and an empty
 * name. Loaders write through two sets of internal alias properties over the same fields, so a
 * value set under one name is read back under the other.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace FENREVIA.Content.Mesh
{
   public class MeshJoint
    {

       internal Int32 _flag;
       internal String _name;
       internal Int32 _parentJointIndex;
       internal Boolean _isRootJoint;

       /// <summary>
       /// Per-frame data indexed by frame number. GetJointsOnFrame indexes it directly, so a frame
       /// outside 0 to length-1 throws IndexOutOfRangeException.
       /// </summary>
       public MeshJointFrame[] ZU000000068; 
       public MeshJoint()
       {
           _flag = -1;
           _name = "RootJoint";
           _parentJointIndex = -1;
           _isRootJoint = true;
           ZU000000068 = new MeshJointFrame[1];
           ZU000000068[0] = new MeshJointFrame();
       }
       public MeshJoint(Int32 framesCount)
       {
           _flag = -1;
           _name = "";
           _parentJointIndex = -1;
           _isRootJoint = true;
           ZU000000068 = new MeshJointFrame[framesCount];
           // Each slot gets its own new MeshJointFrame, so frames do not share one object; a
           // framesCount of 0 gives an empty array.
           for (int I = 0; I < framesCount; I++) { ZU000000068[I] = new MeshJointFrame(); }
       }
       internal void Release()
       {            
            // After this, GetJointsOnFrame and the frame aliases read a null array.
            if(ZU000000068 != null) { ZU000000068 = null; }
       }

       public Int32 Flag { get { return _flag; } }
       public String Name { get { return _name; } }
       public Int32 ParentJointIndex { get { return _parentJointIndex; } }
       public Boolean IsRootJoint { get { return _isRootJoint; } }
       public MeshJointFrame GetJointsOnFrame(Int32 frame)
       {
           return ZU000000068[frame]; 
       }


       //  the names the OBJ loader uses
       internal String jointName { get { return _name; } set { _name = value; } }
       internal Int32 parentIndex { get { return _parentJointIndex; } set { _parentJointIndex = value; } }
       internal Boolean mirrorJoint = false;
       internal MeshJointFrame[] joints { get { return ZU000000068; } set { ZU000000068 = value; } }

       //  the names the MS3D loader uses
       internal Int32 JointFlag { get { return _flag; } set { _flag = value; } }
       internal String JointName { get { return _name; } set { _name = value; } }
       internal Int32 ParentIndex { get { return _parentJointIndex; } set { _parentJointIndex = value; } }
       internal Boolean RootJoint { get { return _isRootJoint; } set { _isRootJoint = value; } }
       internal MeshJointFrame[] FrameMatrices { get { return ZU000000068; } set { ZU000000068 = value; } }
    }
}
