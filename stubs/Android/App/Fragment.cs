// Stand-in for Mono.Android's Android.App.Fragment and DialogFragment.
using System;
using Android.Content;
using Android.Host;
using Android.OS;
using Android.Views;

namespace Android.App
{
	public class Fragment : Java.Lang.Object
	{
		public Fragment() { }
		protected Fragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

		// Set by the fragment manager.
		internal int State; // 0 none, 1 created, 2 view created and activity created, 3 started, 4 resumed
		internal int ContainerId;
		internal FragmentManager Manager;
		internal bool SuperCalled;
		internal bool IsDetachedInternal;

		public Activity Activity { get; internal set; }
		public Context Context => Activity;
		internal Fragment ParentFragment { get; set; }
		public FragmentManager FragmentManager => Manager;
		FragmentManager childManager;
		public FragmentManager ChildFragmentManager => childManager ??= new FragmentManager(Activity, this);
		internal FragmentManager ChildManagerIfAny => childManager;
		public View View { get; internal set; }
		internal string Tag { get; set; }
		public int Id => ContainerId;

		public virtual void OnCreate(Bundle savedInstanceState) { SuperCalled = true; }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
		public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
		public virtual void OnDestroyView() { SuperCalled = true; }
		public virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

		/// <summary>The inflater the fragment's view is made with (a DialogFragment makes its Dialog here first).</summary>
		internal virtual LayoutInflater GetLayoutInflaterInternal(Bundle savedInstanceState) => LayoutInflater.From(Activity);

		public void StartActivity(Intent intent) => Activity.StartActivity(intent);
		public void StartActivityForResult(Intent intent, int requestCode) => Device.StartActivity(Activity, intent, requestCode, this);

		public override string ToString() => GetType().Name + (Tag != null ? "{" + Tag + "}" : "");
	}

	public class DialogFragment : Fragment, IDialogInterface
	{
		public DialogFragment() { }
		protected DialogFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Dialog Dialog { get; private set; }
		int theme;
		bool dismissed = true, viewDestroyed;

		/// <summary>
		/// The style is ignored in this stub, unlike Android's DialogFragment, where it can drop
		/// the title or the frame; the theme goes to a Dialog that also ignores it.
		/// </summary>
		public void SetStyle(int style, int theme) { this.theme = theme; }

		public void Show(FragmentManager manager, string tag) { dismissed = false; manager.BeginTransaction().Add(this, tag).Commit(); }
		public int Show(FragmentTransaction transaction, string tag) { dismissed = false; transaction.Add(this, tag); return transaction.Commit(); }

		public virtual void Dismiss() => DismissInternal();
		void DismissInternal()
		{
			if (dismissed) return;
			dismissed = true;
			if (Dialog != null) Dialog.Dismiss();
			viewDestroyed = true;
			Manager?.BeginTransaction().Remove(this).CommitAllowingStateLoss();
		}
		void IDialogInterface.Cancel() => Dialog?.Cancel();

		public virtual void OnDismiss(IDialogInterface dialog)
		{
			if (!viewDestroyed) DismissInternal();
		}

		internal override LayoutInflater GetLayoutInflaterInternal(Bundle savedInstanceState)
		{
			viewDestroyed = false;
			dismissed = false;
			// A dialog is made even for a fragment added into a container view, unlike Android,
			// where a DialogFragment with a container shows no dialog and only embeds its view.
			Dialog = new Dialog(Activity, theme);
			return LayoutInflater.From(Dialog.Context);
		}

		// Called by the fragment manager around the lifecycle.
		internal void AfterActivityCreated()
		{
			if (Dialog == null) return;
			if (View != null) Dialog.SetContentView(View);
			Dialog.DismissListener = () => OnDismiss(Dialog);
		}
		internal void AfterStart() { if (Dialog != null) { viewDestroyed = false; Dialog.Show(); } }
		internal void AfterStop() { Dialog?.Hide(); }
		internal void AfterDestroyView()
		{
			if (Dialog == null) return;
			viewDestroyed = true;
			var d = Dialog;
			Dialog = null;
			d.Dismiss();
		}
	}

	public enum FragmentTransit { FragmentOpen = 4097, FragmentFade = 4099 }

	[Flags]
	public enum PopBackStackFlags { None = 0, Inclusive = 1 }
}
