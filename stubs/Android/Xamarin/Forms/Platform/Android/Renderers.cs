// Stands in for Xamarin.Forms.Platform.Android's renderer bases (ElementChangedEventArgs, ViewRenderer,
// WebViewRenderer) and PlatformEffect. Nothing is drawn: SetElement gives a renderer its element and native
// control and forwards the element's property changes, as the platform would.
using System;
using System.ComponentModel;
using Android.Content;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace Xamarin.Forms.Platform.Android
{
	public partial class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs (TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement NewElement { get; }

		public TElement OldElement { get; }
	}

	public abstract partial class ViewRenderer<TView, TNativeView> : AViewGroup where TView : View where TNativeView : AView
	{
		protected ViewRenderer (Context context) : base (context)
		{
		}

		public TView Element { get; private set; }

		public TNativeView Control { get; private set; }

		protected void SetNativeControl (TNativeView control)
		{
			Control = control;
			AddView (control);
		}

		public void SetElement (TView element)
		{
			var old = Element;
			if (old != null)
				old.PropertyChanged -= OnElementPropertyChanged;
			Element = element;
			OnElementChanged (new ElementChangedEventArgs<TView> (old, element));
			if (element != null)
				element.PropertyChanged += OnElementPropertyChanged;
		}

		protected virtual void OnElementChanged (ElementChangedEventArgs<TView> e)
		{
		}

		protected virtual void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
		}
	}

	public partial class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
	{
		public WebViewRenderer (Context context) : base (context)
		{
		}

		/// <summary>Makes the web view and loads the element's URL source into it.</summary>
		protected override void OnElementChanged (ElementChangedEventArgs<WebView> e)
		{
			if (e.NewElement != null && Control == null)
				SetNativeControl (new global::Android.Webkit.WebView (Context));
			if (e.NewElement?.Source is UrlWebViewSource url)
				Control.LoadUrl (url.Url);
			base.OnElementChanged (e);
		}
	}

	/// <summary>An effect on an Android view; Container and Control are set when the effect is attached to a renderer.</summary>
	public abstract partial class PlatformEffect : PlatformEffect<AViewGroup, AView>
	{
	}

	/// <summary>Finds resource ids in the app's generated Resource class (the Drawable ids by name; 0 when none).</summary>
	public static partial class ResourceManager
	{
		public static Type DrawableClass { get; set; }

		public static int GetDrawableByName (string name)
		{
			var type = DrawableClass ?? FindResourceClass ("Drawable");
			var field = type?.GetField (System.IO.Path.GetFileNameWithoutExtension (name ?? ""));
			return field?.GetValue (null) is int id ? id : 0;
		}

		static Type FindResourceClass (string nested)
		{
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies ()) {
				if (assembly.IsDynamic)
					continue;
				foreach (var type in SafeTypes (assembly))
					if (type.Name == nested && type.DeclaringType?.Name == "Resource" && type.Assembly.GetName ().Name != "Android")
						return type;
			}
			return null;
		}

		static Type[] SafeTypes (System.Reflection.Assembly assembly)
		{
			try {
				return assembly.GetTypes ();
			} catch (System.Reflection.ReflectionTypeLoadException e) {
				return Array.FindAll (e.Types, t => t != null);
			}
		}
	}
}
