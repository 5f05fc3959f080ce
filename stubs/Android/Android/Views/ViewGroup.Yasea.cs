// Stands in for Mono.Android's Android.Views.ViewGroup (android.view.ViewGroup): a view holding child views.
using System.Collections.Generic;
using Android.Content;

namespace Android.Views
{
	public abstract partial class ViewGroup : View, IViewParent
	{
		readonly List<View> children = new List<View> ();

		protected ViewGroup (Context context) : base (context)
		{
		}

		public virtual void AddView (View child)
		{
			children.Add (child);
			child.Parent = this;
		}

		public virtual void RemoveAllViews ()
		{
			foreach (var child in children)
				child.Parent = null;
			children.Clear ();
		}
	}
}
