using System;
using System.Collections.Generic;
#if ANDROID
using Panel = Android.Widget.RelativeLayout;
using Button = Android.Widget.Button;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;
using Xamarin.InAppBilling;
using Xamarin.GooglePlayServices;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Service;
using Android.Net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Design;
using Microsoft.Xna.Framework.GamerServices;
using RENNONEX.Core;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Popup;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.UI;
using SpriteSheetRuntime;
using System.Net.NetworkInformation;
using Android.Content;
using Android.Animation;
using Android.Gms.Ads;
using Microsoft.Xna.Framework.Media;
using RENNONEX.Logic.Data;
using Android.Provider;
using Uri = Android.Net.Uri;
using Point = Microsoft.Xna.Framework.Point;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Frame = SpriteSheetRuntime.Frame;
using Sheet = SpriteSheetRuntime.Sheet;
using ShaderEffect = SpriteSheetRuntime.ShaderEffect;

using Color = Microsoft.Xna.Framework.Color;
#else
using System.Drawing;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
#endif

namespace Aztec.Core.Objects
{
    internal class LadderItem
    {
        public LadderItemType ItemType;
        public int Value = -1;

        public Rectangle SourceRect;
        public Rectangle SourceRectHot;

        public int Height;

        public bool Hot;
    }

    class LadderItemList : List<LadderItem>
    {
    }
}
