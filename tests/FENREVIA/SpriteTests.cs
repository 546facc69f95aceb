using FENREVIA.Content.Texture;
using FENREVIA.D2D.Core.Rect;
using FENREVIA.D2D.Screen;
using FENREVIA.D2D.Screen.Sprite;
using Xunit;

namespace Tests.FENREVIA
{
    [Collection("ZGLOBAL")]
    public class SpriteTests
    {
        [Fact]
        public void BoundingRect_FollowsPositionAndScale_AndIsPointInsideExcludesItsEdges()
        {
            ScreenManager screen = new ScreenManager();
            SSpriteEntity sprite = screen.SpritelMngr.Create("button", 0, 0, null);

            sprite.Position(100, 50);
            sprite.ScaleX = 40;
            sprite.ScaleY = 20;
            Rect rect = sprite.BoundingRect.SpritesRect;

            Assert.True(rect.IsPointInside(101, 51));
            Assert.True(rect.IsPointInside(139.5f, 69.5f));
            Assert.False(rect.IsPointInside(100, 60));
            Assert.False(rect.IsPointInside(140, 60));
            Assert.False(rect.IsPointInside(120, 70));

            sprite.posX = 0;
            Assert.False(rect.IsPointInside(101, 51));
            Assert.True(rect.IsPointInside(20, 60));

            // a part of a 64x64 texture: its bounds are the part's 32x16
            Rect part = screen.SpritelMngr.Create("part", 100, 50, new TextureContent { memberSpriteHeight = 64, memberSpriteWidth = 64 }, 8, 8, 40, 24).BoundingRect.SpritesRect;
            Assert.True(part.IsPointInside(131, 65));
            Assert.False(part.IsPointInside(135, 60));
            Assert.False(part.IsPointInside(120, 70));
        }
    }
}
