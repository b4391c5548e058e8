using System;

namespace HotspotShared
{
	/// <summary>
	/// Represents a screen that can be displayed. For every screen there should
	/// be a corresponding view model.
	/// </summary>
	public class ViewModelBase
	{
		/// <summary>
		/// Raised when the `IsLoading` property changes, allows view controllers
		/// to update the view accordingly.
		/// </summary>
		public event EventHandler LoadingStateChanged;
		/// <summary>
		/// Raised when the NavigationBarModel is changed
		/// </summary>
		public event EventHandler NavigationViewChanged;

		protected bool _isLoading;
		/// <summary>
		/// Determines if the screen is loading, and if the screen should
		/// display a loading indicator.
		/// </summary>
		/// <value><c>true</c> if this instance is loading; otherwise, <c>false</c>.</value>
		public bool IsLoading {
			// The event fires on every set, even when the value does not change.
			get { return _isLoading; }
			set {
				_isLoading = value;
				if (LoadingStateChanged != null) {
					LoadingStateChanged (this, new EventArgs ());
				}
			}
		}

		/// <summary>
		/// Reload any data that might contain stale data, does nothing by
		/// default.
		/// </summary>
		public virtual void ReloadData ()
		{

		}

		/// <summary>
		/// Raised with null args; handlers must not rely on an EventArgs instance.
		/// </summary>
		protected void NavigationHasChanged ()
		{
			if (NavigationViewChanged != null)
			{
				NavigationViewChanged (this, null);
			}
		}
	}
}
