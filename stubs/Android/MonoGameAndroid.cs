// Stands in for MonoGame's Android-only surface (MonoGame.Framework.Android):
// AndroidGameActivity and the static Game.Activity, absent from DesktopGL.
using Android.OS;

namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity : Android.App.Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            Game.Activity = this;
            base.OnCreate(savedInstanceState);
        }
    }

    public static class AndroidGameExtensions
    {
        static AndroidGameActivity activity;

        extension(Game)
        {
            public static AndroidGameActivity Activity { get => activity; set => activity = value; }
        }
    }
}
