/*
 * Callbacks a game implements. OnInitialize receives the GameDevice, and the update hooks get the
 * GameTime plus elapsed milliseconds. The 3D and 2D draw hooks, each with a post step, get elapsed
 * milliseconds only.
 */
using Microsoft.Xna.Framework;
using FENREVIA.Content;
using FENREVIA.Content.Font;
using FENREVIA.Content.Mesh;
using FENREVIA.Content.Texture;
using FENREVIA.D3D.Camera;
using FENREVIA.D3D.Core;
using FENREVIA.D3D.Entity;

namespace FENREVIA.Device
{
    public interface GameFlow
    {
        void OnInitialize(GameDevice gameDevice);

        void OnBeginRun();

        void OnUpdate(GameTime gt, float elapseTimeMs);

        void OnPostUpdate(GameTime gt, float elapseTimeMs);

        void OnDraw3D(float elapseTimeMs);

        void OnPostDraw3D(float elapseTimeMs);

        void OnDraw2D(float elapseTimeMs);

        void OnPostDraw2D(float elapseTimeMs);

        void OnEndRun();
    }
}
