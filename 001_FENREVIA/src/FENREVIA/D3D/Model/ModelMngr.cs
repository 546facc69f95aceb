/*
 * Owns the ModelEntity objects built from MeshContent, kept in a dictionary keyed by UID and
 * guarded by syncRoot. Create builds per-group state (boundings, materials, and for skinned
 * content without baked animation a write-only vertex buffer), assigns a UID and name, registers
 * the entity, and then calls Position, Update and UpdateFrame on it. Lookups and removals work by
 * enumeration index, by UID or by name, and each removal releases the entity before dropping it.
 * Update and PreRender walk the collection under the lock on each tick, running component
 * callbacks, and start the walk over when an entity's ZU000000106 flag is set.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using FENREVIA;
using FENREVIA.D3D;
using FENREVIA.Content.Mesh;
using FENREVIA.D3D.Core;
using FENREVIA.D3D.Entity;
using FENREVIA.Components.Core;

namespace FENREVIA.D3D.Model
{
	public class ModelMngr
	{
		#region internal members
		internal Dictionary<UInt32, ModelEntity> entities;
		internal object syncRoot;
		/// <summary>
		/// The increment path of GenerateUID starts from this value, so it never issues 0, and
		/// Remove(UInt32) rejects 0 outright.
		/// </summary>
		internal UInt32 lastUID;
		/// <summary>
		/// While false (the default), names are stored as given and may repeat, and the name-based
		/// GetEntity and Remove act on the first match found during enumeration.
		/// </summary>
		public bool enableUniqueName = false;
		// the names D3DManager and ModelEntity use
		internal ref Dictionary<UInt32, ModelEntity> ZU000000158 => ref entities;
		internal ref object ZU000000388 => ref syncRoot;
		#endregion

		#region internal methodss
		internal ModelMngr()
		{
			entities = new Dictionary<UInt32, ModelEntity>();
			syncRoot = new object();
			lastUID = 0;

			// Constructing a second manager replaces this global reference.
			ZGLOBAL._ModelEntMngr = this;
		}
		/// <summary>
		/// Because the dictionary and the lock object are set to null, any later call that locks
		/// syncRoot or touches entities throws. Clear is the variant that keeps the manager usable.
		/// </summary>
		internal void Release()
		{
			foreach (var pair in entities)
			{
				pair.Value.Release();
			}

			entities.Clear();
			entities = null;
			syncRoot = null;
		}

		public ModelEntity Create(MeshContent meshContent)
		{
			return Create(meshContent, "ModelEntity", new Vector3());
		}
		public ModelEntity Create(MeshContent meshContent, string entityName, Vector3 pos)
		{
			// Null content returns null before any UID is used up.
			if (meshContent == null)
				return null;

			int c;
			ModelEntity entity = new ModelEntity();
			ModelMeshGroup[] entityMeshGroup = new ModelMeshGroup[meshContent.GroupsCount];

			entity.ZU000000414 = meshContent;	// store reference to meshContent

			for (c = 0; c < entityMeshGroup.Length; c++)
			{
				entityMeshGroup[c] = new ModelMeshGroup();

				// ref content
				entityMeshGroup[c].meshGroup = meshContent.meshGroups[c];
				entityMeshGroup[c].model = entity;

				// create ref to animations clips
				entityMeshGroup[c].presetIndex = meshContent.meshGroups[c].ZU000000047;

				// *************************************************
				//  create entity boundings from default skeleton
				// -------------------------------------------------
				// index = 0 ==> is a default skeleton;
				// *************************************************
				entityMeshGroup[c].transformedBoundings = new FENREVIA.D3D.Core.EntityBoundings(entity,
					meshContent.meshGroups[c]._frames[0].ZU000000063.ZU000000005,
					meshContent.meshGroups[c]._frames[0].ZU000000063.ZU000000006);

				entityMeshGroup[c].transformedBoundings.enable = false;

				// create entity material
				entityMeshGroup[c].materials = new Material[meshContent.meshGroups[c].ZU000000056.Length];
				// Each entry of the group's ZU000000056 array gets one Material, which points back
				// to the entity and the group and references that entry's textures and custom
				// effect content.
				for (int t = 0; t < entityMeshGroup[c].materials.Length; t++)
				{
					entityMeshGroup[c].materials[t] = new Material();
					entityMeshGroup[c].materials[t].ZU000000225 = EntityType.Model;
					entityMeshGroup[c].materials[t].ZU000000226 = entity;
					
					entityMeshGroup[c].materials[t].ZU000000418 = entityMeshGroup[c];
					// set default material rendering state
					entityMeshGroup[c].materials[t].renderState = RenderState.SOLID_CCW;

					// reference contents
					entityMeshGroup[c].materials[t].textureContent0 = meshContent.meshGroups[c].ZU000000056[t].diffuseTextureContent;
					entityMeshGroup[c].materials[t].textureContent1 = meshContent.meshGroups[c].ZU000000056[t].ambianceTextureContent;
					entityMeshGroup[c].materials[t].textureContent2 = meshContent.meshGroups[c].ZU000000056[t].bumpTextureContent;

					// create custom effect
					entityMeshGroup[c].materials[t].CustomEffect.customEffectContent = meshContent.meshGroups[c].ZU000000056[t].customEffectContent;
					if (entityMeshGroup[c].materials[t].CustomEffect.customEffectContent != null)
						entityMeshGroup[c].materials[t].CustomEffect.enabled = true;
					else
						entityMeshGroup[c].materials[t].CustomEffect.enabled = false;

					// check if vertices has softskin vertices (skinned)
					if (meshContent.ZU000000116 && !meshContent.isBakedAnimation)
					{
						// create skinned vertex; copy from VertexBufferContent
						entityMeshGroup[c].lastVertices = meshContent.meshGroups[c]._frames[0].ZU000000074.Copy();
						if (entityMeshGroup[c].lastVertices.ZU000000073 == VertexType.PNT)
						{
							entityMeshGroup[c].lastVertices._vertexBuffer = new VertexBuffer(
								ZGLOBAL._3GD, VertexPNT.VertexDeclaration, entityMeshGroup[c].lastVertices._verticesPNT.Length, BufferUsage.WriteOnly);
							entityMeshGroup[c].lastVertices._vertexBuffer.SetData<VertexPNT>(entityMeshGroup[c].lastVertices._verticesPNT);
						}
						else if (entityMeshGroup[c].lastVertices.ZU000000073 == VertexType.PNTT)
						{
							entityMeshGroup[c].lastVertices._vertexBuffer = new VertexBuffer(
								ZGLOBAL._3GD, VertexPNTT.VertexDeclaration, entityMeshGroup[c].lastVertices._verticesPNTT.Length, BufferUsage.WriteOnly);
							entityMeshGroup[c].lastVertices._vertexBuffer.SetData<VertexPNTT>(entityMeshGroup[c].lastVertices._verticesPNTT);
						}
						else if (entityMeshGroup[c].lastVertices.ZU000000073 == VertexType.PNTTB)
						{
							entityMeshGroup[c].lastVertices._vertexBuffer = new VertexBuffer(
								ZGLOBAL._3GD, VertexPNTTB.VertexDeclaration, entityMeshGroup[c].lastVertices._verticesPNTTB.Length, BufferUsage.WriteOnly);
							entityMeshGroup[c].lastVertices._vertexBuffer.SetData<VertexPNTTB>(entityMeshGroup[c].lastVertices._verticesPNTTB);
						}
						else if (entityMeshGroup[c].lastVertices.ZU000000073 == VertexType.PNTTWI)
						{
							entityMeshGroup[c].lastVertices._vertexBuffer = new VertexBuffer(
								ZGLOBAL._3GD, VertexPNTTWI.VertexDeclaration, entityMeshGroup[c].lastVertices._verticesPNTTWI.Length, BufferUsage.WriteOnly);
							entityMeshGroup[c].lastVertices._vertexBuffer.SetData<VertexPNTTWI>(entityMeshGroup[c].lastVertices._verticesPNTTWI);
						}
						else if (entityMeshGroup[c].lastVertices.ZU000000073 == VertexType.PNTTBWI)
						{
							entityMeshGroup[c].lastVertices._vertexBuffer = new VertexBuffer(
								ZGLOBAL._3GD, VertexPNTTBWI.VertexDeclaration, entityMeshGroup[c].lastVertices._verticesPNTTBWI.Length, BufferUsage.WriteOnly);
							entityMeshGroup[c].lastVertices._vertexBuffer.SetData<VertexPNTTBWI>(entityMeshGroup[c].lastVertices._verticesPNTTBWI);
						}
					}
				}
			}

			// UID and name are assigned only after every group is built, so an exception above
			// leaves nothing registered. The skip id is 0 because the entity is not in the
			// dictionary yet.
			entity.ZU000000020 = GenerateUID();
			entity.ZU000000065 = GetUniqueName(entityName, 0);
			entity.ZU000000502 = entityMeshGroup;
			entity.ZU000000116 = meshContent.ZU000000116;
			entity.Animation.ZU000000414 = meshContent;

			lock (syncRoot)
			{
				entities.Add(lastUID, entity);
			}
			entity.Position(pos);
			entity.Update();
			entity.UpdateFrame(0.0016f);
			return entity;
		}

		/// <summary>
		/// The first id is 1, and for example a lastUID of 41 yields 42. Once the increment reaches
		/// UInt32.MaxValue, that value is not returned and the keys are scanned from 1 for the
		/// first free one. lastUID stays at MaxValue, so every later call scans, and the method
		/// throws if every key is taken.
		/// </summary>
		UInt32 GenerateUID()
		{
			if (lastUID < UInt32.MaxValue)
			{
				lastUID++;
				if (lastUID < UInt32.MaxValue)
					return lastUID;
			}
			for (UInt32 i = 1; i < UInt32.MaxValue; i++)
			{
				if (!entities.ContainsKey(i))
					return i;
			}
			throw new Exception("ModelMngr.Create | Exceeds text manager maximum collection capacity");
		}
		/// <summary>
		/// With uniqueness on, tries pName, then pName1, pName2 and so on until no other entity
		/// holds the candidate. For example, with "Tree" and "Tree1" taken, "Tree" becomes "Tree2".
		/// The entity whose key equals pSkipMyUID is ignored, so it cannot collide with its own
		/// name, and 0 ignores none. The lock is held for each candidate, not for the whole search.
		/// </summary>
		internal string GetUniqueName(string pName, UInt32 pSkipMyUID)
		{
			if (!enableUniqueName)
				return pName;

			int c = 0;
			string name = pName;
			bool exist = false;

			for (; ; )
			{
				if (c > 0)
					name = pName + c.ToString();

				exist = false;
				lock (syncRoot)
				{
					foreach (KeyValuePair<uint, ModelEntity> pair in entities)
					{
						if (pair.Value.name == name)
						{
							if (pSkipMyUID > 0 && pair.Key == pSkipMyUID)
								continue;

							exist = true;
							break;
						}
					}
				}
				if (!exist)
				{
					break;
				}
				c++;
			}
			return name;
		}
		#endregion

		#region public methods
		/// <summary>
		/// index counts positions in the dictionary's enumeration order, which the dictionary does
		/// not promise to match UID or creation order.
		/// </summary>
		public ModelEntity GetEntity(Int32 index)
		{
			if (index < 0 || index >= entities.Count)
				return null;

			int c = 0;
			lock (syncRoot)
			{
				foreach (KeyValuePair<UInt32, ModelEntity> pair in entities)
				{
					if (c == index)
						return pair.Value;
					c++;
				}
			}
			return null;
		}
		public ModelEntity GetEntity(UInt32 UID)
		{
			ModelEntity entity = null;
			lock (syncRoot)
			{
				if (!entities.TryGetValue(UID, out entity))
					return null;
			}
			return entity;
		}
		public ModelEntity GetEntity(String name)
		{
			if (name == null || name == "")
				return null;

			lock (syncRoot)
			{
				foreach (KeyValuePair<uint, ModelEntity> pair in entities)
				{
					if (pair.Value.name == name)
						return pair.Value;
				}
			}
			return null;
		}
		public bool Remove(Int32 index)
		{
			if (index < 0 || index >= entities.Count)
				return false;

			int c = 0;
			lock (syncRoot)
			{
				foreach (KeyValuePair<UInt32, ModelEntity> pair in entities)
				{
					if (c == index)
					{
						// Release runs before the entry is dropped. The method returns at once, so
						// enumeration never continues over the changed dictionary, and
						// Remove(String) does the same.
						pair.Value.Release();
						entities.Remove(pair.Key);
						return true;
					}
					c++;
				}
			}
			return false;
		}
		public bool Remove(UInt32 UID)
		{
			if (UID == 0)
				return false;

			ModelEntity entity = null;
			lock (syncRoot)
			{
				// Release runs only when the UID is found, and the result reports whether an entry
				// was removed.
				if (entities.TryGetValue(UID, out entity))
					entity.Release();
				if (entities.Remove(UID))
					return true;
			}

			return false;
		}
		public bool Remove(String name)
		{
			if (name == null || name == "")
				return false;

			lock (syncRoot)
			{
				foreach (KeyValuePair<uint, ModelEntity> pair in entities)
				{
					if (pair.Value.name == name)
					{
						pair.Value.Release();
						entities.Remove(pair.Key);
						return true;
					}
				}
			}
			return false;
		}
		public void Clear()
		{
			lock (syncRoot)
			{
				foreach (KeyValuePair<uint, ModelEntity> pair in entities)
				{
					pair.Value.Release();
				}
				entities.Clear();
			}
		}

		public int Count
		{
			get
			{
				lock (syncRoot)
				{
					return entities.Count;
				}
			}
		}
		#endregion

		#region internal method
		/// <summary>
		/// For each entity with components, calls OnUpdate on each one with null as the second
		/// argument. When an entity's ZU000000106 flag is found set, the walk breaks and starts
		/// over from the first entry, so entities already visited get their callbacks again in the
		/// same call. The method returns only after a full pass finds no flag set.
		/// </summary>
		internal void Update(float pElapseTimeMs)
		{
			bool check = true;

			while (check)
			{
				check = false;
				lock (syncRoot)
				{
					foreach (KeyValuePair<uint, ModelEntity> pair in entities)
					{
						// custom update routine attached with component
						if (pair.Value.ZU000000223._components.Count > 0)
						{
							foreach (var regPair in pair.Value.ZU000000223._components)
							{
								regPair.Value.OnUpdate(pElapseTimeMs, null);
								if (pair.Value.ZU000000106)
								{
									check = true;
									break;
								}
							}
						}

						if (pair.Value.ZU000000106)
						{
							check = true;
							break;
						}
					}
				}
			}
		}
		internal void PreRender(float pElapseTimeMs)
		{
			// While the 3D manager is paused, nothing runs, including the component OnPreRender
			// callbacks.
			if (ZGLOBAL._GameDevice._3DMngr._isPaused)
				return;

			bool check = true;
			ModelEntity ent = null;

			while (check)
			{
				check = false;
				lock (syncRoot)
				{
					// any modification on this collection will throw exception
					foreach (KeyValuePair<uint, ModelEntity> pair in entities)
					{
						ent = pair.Value;
						// UpdateFrame runs only for visible entities whose ZU000000106 flag is
						// clear, while the component callbacks below run for every entity.
						if (ent != null && !ent.ZU000000106 && ent.visible)
						{
							pair.Value.UpdateFrame(pElapseTimeMs);
							if (pair.Value.ZU000000106)
							{
								check = true;
								break;
							}
						}

						// custom pre-render routine attached with component
						if (ent.ZU000000223._components.Count > 0)
						{
							foreach (var regPair in ent.ZU000000223._components)
							{
								regPair.Value.OnPreRender(pElapseTimeMs, null);
								if (pair.Value.ZU000000106)
								{
									check = true;
									break;
								}
							}
						}

						if (pair.Value.ZU000000106)
						{
							check = true;
							break;
						}

						// ZU000000022 is cleared only once an entity gets through the pass without
						// causing a restart.
						pair.Value.ZU000000022 = false;
					}
				}
			}
		}
		#endregion
	}
}
