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
        }
    }
}
