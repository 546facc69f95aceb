using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FENREVIA.Device
{
    /// <summary>
    /// Draws the 3D scene into a render target (the pass the entities see as ZU000000501 / visibilityOnRenderTarget).
    /// </summary>
    public class Renderer
    {
        internal GraphicsDevice _GraphicDevice;

        internal Renderer(GraphicsDevice graphicsDevice)
        {
            _GraphicDevice = graphicsDevice;
        }

        public GraphicsDevice GraphicDevice
        {
            get { return _GraphicDevice; }
        }

        public void RenderToTexture(RenderTarget2D renderTarget, Color clearColor)
        {
            _GraphicDevice.SetRenderTarget(renderTarget);
            _GraphicDevice.Clear(clearColor);

            ZGLOBAL._D3DManager.ZU000000501 = true;
            ZGLOBAL._D3DManager.PreDraw(0f);
            ZGLOBAL._D3DManager.Draw(0f);
            ZGLOBAL._D3DManager.ZU000000501 = false;

            _GraphicDevice.SetRenderTarget(null);
        }
    }
}
