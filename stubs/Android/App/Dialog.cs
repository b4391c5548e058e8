// Stand-in for Mono.Android's Android.App.Dialog and AlertDialog (with its Builder).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Host;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		public Dialog(Context context) : this(context, 0) { }
		/// <summary>
		/// The theme is ignored in this stub, unlike Android's Dialog, which styles its window with
		/// it.
		/// </summary>
		public Dialog(Context context, int themeResId)
		{
			if (!UiLoop.IsUiThread) throw new Java.Lang.RuntimeException("Can't create handler inside thread that has not called Looper.prepare()");
			Context = context;
			Window = new Window(context);
		}

		public Context Context { get; }
		public Window Window { get; }
		public bool IsShowing { get; private set; }
		internal bool Hidden;
		internal bool Cancelable = true;
		internal Action DismissListener;
		internal string Title;

		public event EventHandler CancelEvent;

		public void SetTitle(string title) { Title = title; }
		public void SetContentView(View view) { Window.ContentFrame.RemoveAllViews(); Window.ContentFrame.AddView(view); }
		public View FindViewById(int id) => Window.DecorView.FindViewById(id);
		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
		public void SetCancelable(bool flag) { Cancelable = flag; }

		protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
		bool created;

		public virtual void Show()
		{
			if (IsShowing) { Hidden = false; return; }
			if (!created) { created = true; OnCreate(null); }
			IsShowing = true;
			Hidden = false;
			Device.ShowDialog(this);
		}

		public void Hide() { Hidden = true; }

		public virtual void Dismiss()
		{
			if (!IsShowing) return;
			IsShowing = false;
			Device.RemoveDialog(this);
			var listener = DismissListener;
			if (listener != null) UiLoop.Post(listener);
		}

		public virtual void Cancel()
		{
			var handlers = CancelEvent;
			if (handlers != null) UiLoop.Post(() => handlers(this, EventArgs.Empty));
			Dismiss();
		}

		/// <summary>Back on a dialog cancels it when it may be cancelled.</summary>
		public virtual void OnBackPressed() { if (Cancelable) Cancel(); }

		/// <summary>The host's screen: the title line (if any) and the content.</summary>
		internal virtual string ScreenTitle => Title;
	}

	public class AlertDialog : Dialog
	{
		public const int ThemeDeviceDefaultLight = 5;

		protected AlertDialog(Context context, int theme) : base(context, theme) { }

		string message;
		readonly List<(string text, int which, EventHandler<DialogClickEventArgs> handler)> buttons = new List<(string, int, EventHandler<DialogClickEventArgs>)>();

		/// <summary>The message, then the buttons (negative before positive); a button calls its handler, then dismisses.</summary>
		protected override void OnCreate(Android.OS.Bundle savedInstanceState)
		{
			var root = new LinearLayout(Context) { Orientation = Orientation.Vertical };
			if (message != null) root.AddView(new TextView(Context) { Text = message });
			foreach (var b in buttons.OrderBy(b => b.which)) {
				var button = new Button(Context) { Text = b.text };
				var (handler, which) = (b.handler, b.which);
				button.Click += (s, e) => { handler?.Invoke(this, new DialogClickEventArgs(which)); Dismiss(); };
				root.AddView(button);
			}
			SetContentView(root);
		}

		public class Builder : Java.Lang.Object
		{
			readonly Context context;
			readonly int theme;
			string title, message;
			readonly List<(string, int, EventHandler<DialogClickEventArgs>)> buttons = new List<(string, int, EventHandler<DialogClickEventArgs>)>();

			public Builder(Context context, int theme) { this.context = context; this.theme = theme; }

			public Builder SetTitle(string title) { this.title = title; return this; }
			public Builder SetMessage(string message) { this.message = message; return this; }
			/// <summary>
			/// Each call adds another button here, so a second positive button is shown beside the
			/// first, unlike Android's builder, where a later call replaces the earlier one; the
			/// same holds for negative buttons.
			/// </summary>
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { buttons.Add((text, -1, handler)); return this; }
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { buttons.Add((text, -2, handler)); return this; }

			public AlertDialog Create()
			{
				var d = new AlertDialog(context, theme);
				d.SetTitle(title);
				d.message = message;
				d.buttons.AddRange(buttons);
				return d;
			}

			public AlertDialog Show() { var d = Create(); d.Show(); return d; }
		}
	}
}
