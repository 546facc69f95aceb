/*
 * Links Base3DEntity objects into a parent/child tree, one relation per entity, with owner
 * pointing back at the entity it belongs to. A parent keeps its children in a list, and each child
 * stores its parent and an isChild flag; the add and remove methods keep these two sides and the
 * isParent flag in step. Adding a child marks the owner's position and rotation as changed and
 * asks it to update its relatives, while removal only cuts the links. The ref properties are
 * aliases, so writing through any of them writes the same underlying field.
 */
using FENREVIA.D3D.Core;
using FENREVIA.Components.Core;
using FENREVIA.D3D.Light;
using FENREVIA.Content.Mesh;
using FENREVIA.Content.Effect;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System;

namespace FENREVIA.D3D.Entity
{
    //############################################################################################
    public class EntityRelation
    {
        //########################################################################################
        internal List<Base3DEntity> children = null;
        /// <summary>
        /// Must be set before AddChild or RemoveMeFromParent run, since both read members of owner.
        /// </summary>
        internal Base3DEntity       owner = null;
        internal Base3DEntity       parent = null;
        internal bool               isParent = false;
        internal bool               isChild = false;
        internal uint               relationID = 0;
        /// <summary>
        /// Starts as identity; it is read through FinalParenChildRotationMat or reached by ref
        /// through cummRot.
        /// </summary>
        internal Matrix             finalRotationMat = Matrix.Identity;
        public  Vector3             positionOffset = Vector3.Zero;
        public  Vector3             rotationOffset = Vector3.Zero;
        // the same members under the numbered, plain and _Pascal names the entity files use
        internal ref Base3DEntity         entity => ref owner;
        internal ref Base3DEntity         _Owner => ref owner;
        internal ref Base3DEntity         _ParentEntity => ref parent;
        internal ref bool                 hasChildren => ref isParent;
        internal ref bool                 _HasChildren => ref isParent;
        internal ref bool                 hasParent => ref isChild;
        internal ref bool                 _HasParent => ref isChild;
        internal ref List<Base3DEntity>   childrenList => ref children;
        internal ref List<Base3DEntity>   _Children => ref children;
        internal ref Matrix               cummRot => ref finalRotationMat;

        internal EntityRelation() //constructor
        {
            // Only the list is made here; owner and parent stay null until assigned.
            children = new List<Base3DEntity>();
        }
        //########################################################################################
        internal void Destroy() //destructor
        {
            // A null list means Destroy already ran, so a second call returns at once.
            if (children == null) return;

            // Children are unlinked first, and the owner leaves its parent before owner is nulled,
            // because RemoveMeFromParent looks the owner up by its uniqueID.
            if (isParent) ClearChildren();
            if (isChild) RemoveMeFromParent();

            children   = null;
            owner = null;
            parent = null;
        }
        //########################################################################################
        public Matrix FinalParenChildRotationMat
        {
            get { return finalRotationMat; }
        }
        //########################################################################################
        public bool IsParent
        {
            get { return isParent; }
        }
        //########################################################################################
        public bool IsChild
        {
            get { return isChild; }
        }
        //########################################################################################
        public Base3DEntity MyParent
        {
            get { return parent; }
        }
        //########################################################################################
        public void AddChild(Base3DEntity childEntity)
        {
            // An entity can have only one parent; passing one that is already a child throws
            // instead of moving it.
            if (childEntity.relation.isChild)
            {
                throw new Exception("Relation : AddChild(..) : entity is already a child...");
            }

            childEntity.relation.isChild = true;
            childEntity.relation.parent = owner;
            children.Add(childEntity);
            isParent = true;

            owner.positionChanged = true;
            owner.rotationChanged = true;

            //this will update all relatives after addition as well as child's basic property...
            owner.UpdateRelativesPosition();
            owner.UpdateRelativesRotation();
        }
        //########################################################################################
        public bool RemoveChild(int index)
        {
            if (index < 0 || index >= children.Count) return false;

            // Only the links are cut here; unlike AddChild, nothing asks the owner to update its
            // relatives.
            children[index].relation.parent = null;
            children[index].relation.isChild = false;

            children.RemoveAt(index);
            // isParent tracks whether any children remain, e.g. removing the only child sets it
            // false.
            isParent = children.Count > 0 ? true : false;

            return true;
        }
        //########################################################################################
        public bool RemoveChild(uint entityUID)
        {
            for (int i = 0 ; i < children.Count; i++)
            { 
                // Linear search; only the first child with a matching uniqueID is removed, and
                // false means none matched.
                if (children[i].uniqueID == entityUID)
                {
                    children[i].relation.parent = null;
                    children[i].relation.isChild = false;

                    children.RemoveAt(i);
                    isParent = children.Count > 0 ? true : false;

                    return true;
                }
            }
            return false;
        }
        //########################################################################################
        public bool RemoveMeFromParent() 
        {
            // Goes through the parent's RemoveChild by uniqueID, so the parent's list and flags
            // are updated too.
            if (isChild == false || parent == null) return false;
            return parent.relation.RemoveChild(owner.uniqueID); 
        }
        //########################################################################################
        public void ClearChildren()
        {
            for (int i = 0; i < children.Count; i++)
            {
                // Null entries, or children without a relation, are skipped when unlinking, but
                // Clear below still drops them from the list.
                if (children[i] != null && children[i].relation != null)
                {
                    children[i].relation.parent = null;
                    children[i].relation.isChild = false;
                    children[i] = null;
                }
            }
            children.Clear();
            isParent = false;
        }
        //########################################################################################
        public Base3DEntity GetChild(int index)
        {
            // Out-of-range indices yield null rather than throwing.
            if (index < 0 || index >= children.Count) return null;
            return children[index];
        }
        //########################################################################################
        public int ChildrenCount
        {
            get { return children.Count; }
        }
    }
}
