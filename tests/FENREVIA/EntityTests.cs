using System;
using Microsoft.Xna.Framework;
using FENREVIA.D3D.Core;
using FENREVIA.D3D.Entity;
using Xunit;

namespace Tests.FENREVIA
{
    public class EntityTests
    {
        static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 1e-4f, "expected " + expected + " got " + actual);
        }

        [Fact]
        public void WorldMatrix_IsScaleThenRotationThenTranslation()
        {
            Base3DEntity e = new Base3DEntity();
            e.Scale(2, 2, 2);
            e.Rotation(0, 90, 0);
            e.Position(1, 2, 3);

            // (1,0,0) scaled to (2,0,0), turned 90 degrees about Y to (0,0,-2), moved by (1,2,3)
            Near(new Vector3(1, 2, 1), Vector3.Transform(Vector3.UnitX, e.WorldMatrix));
            Near(new Vector3(1, 2, 3), e.Position());
        }

        [Theory]
        [InlineData(-0.4f, 359.6f)]
        [InlineData(370f, 10f)]
        [InlineData(720f, 0f)]
        [InlineData(345f, 345f)]
        public void RotationSetters_WrapInto0To360(float set, float expected)
        {
            Base3DEntity e = new Base3DEntity();
            e.rotZ = set;
            Assert.Equal(expected, e.rotZ, 3);
            e.Rotation(set, set, 0);
            Assert.Equal(expected, e.Rotation().X, 3);
            Assert.Equal(expected, e.Rotation().Y, 3);
        }

        [Fact]
        public void Relation_AddChildLinksBothSides_RejectsASecondParent_RemoveUnlinks()
        {
            Base3DEntity parent = new Base3DEntity(), other = new Base3DEntity(), child = new Base3DEntity();
            child.uid = 7;
            parent.Relation.AddChild(child);

            Assert.True(parent.Relation.IsParent);
            Assert.True(child.Relation.IsChild);
            Assert.Same(parent, child.Relation.MyParent);
            Assert.Throws<Exception>(() => other.Relation.AddChild(child));

            Assert.True(parent.Relation.RemoveChild(7u));
            Assert.False(parent.Relation.IsParent);
            Assert.False(child.Relation.IsChild);
            Assert.Null(child.Relation.MyParent);
        }

        [Fact]
        public void Boundings_AreTheWorldBoxAroundTheTransformedCorners()
        {
            Base3DEntity e = new Base3DEntity();
            Vector3 min = new Vector3(-1, -1, -1), max = new Vector3(1, 1, 1);
            EntityBoundings b = new EntityBoundings(e, min, max);
            Matrix world = Matrix.CreateScale(2) * Matrix.CreateRotationY(MathHelper.PiOver4) * Matrix.CreateTranslation(10, 0, 0);

            b.TransformBounds(ref world, ref min, ref max);

            float r = 2f * (float)Math.Sqrt(2);
            Near(new Vector3(10 - r, -2, -r), b.worldMin);
            Near(new Vector3(10 + r, 2, r), b.worldMax);
        }
    }
}
