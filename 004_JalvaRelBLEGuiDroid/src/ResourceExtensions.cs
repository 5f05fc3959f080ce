/*
 * Loads image bytes for SkiaSharp, trying in order a file path, an Android asset, then a drawable
 * resource found by name, and returns null if none matches. DecodeImageAsync turns those bytes
 * into an SKImage; both methods run synchronously.
 */
using System;
using System.IO;
using Android.Content.Res;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Android.App.Application;

namespace JalvaRel.BLE.Gui.Droid
{
  public class ResourceExtensions : ISkiaResourceManager
  {
    public SKData LoadImageDataAsync (string resource)
    {
      if ( string.IsNullOrEmpty(resource) )
        throw new ArgumentNullException(nameof(resource));
      resource = NormalizePath(resource);
      if ( File.Exists(resource) )
        return SKData.Create(resource);
      try {
        using ( var afd = Application.Context.Assets.OpenFd(resource) )
        using ( var input = afd?.CreateInputStream() ) {
          if (input!=null)
            return SKData.Create(input,afd.Length);
        }
      }catch(Java.IO.FileNotFoundException){
      }
      var drawable = ResourceManager.GetDrawableByName(resource);
      // An id of 0 means no drawable has that name.
      if (drawable!=0)
        using ( var afd = Application.Context.Resources.OpenRawResourceFd(drawable))
        using ( var input = afd?.CreateInputStream() ){
          if (input!=null)
            return SKData.Create(input, afd.Length);
        }
      return null;
    }

    public SKImage DecodeImageAsync (string resource)
    {
      using ( var img = LoadImageDataAsync(resource) ) {
        if ( img != null )
          return SKImage.FromEncodedData(img);
      }
      return null;
    }

    string NormalizePath (string path)
    {
      // Converts backslashes to the platform separator; on Android, for example, "img\a.png"
      // becomes "img/a.png".
      return path.Replace('\\', Path.DirectorySeparatorChar);
    }
  }
}
