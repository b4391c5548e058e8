/*
 * Multi-step sign-up form driven by SignUpViewModel. It has a header, a next button and four rows,
 * each with a label, a text field and a layout. Next sends all four field texts to the model. A
 * StateChanged event plays a flip animation that swaps in the new step's content at its midpoint
 * through UpdateView. The model's VerificationFinished is relayed through this fragment's own
 * event to the hosting activity. Both model subscriptions last only from OnCreateView to
 * OnDestroyView.
 */
using System;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using HotspotShared;
using Android.Graphics;

namespace HotspotAndroid
{
	public class SignUpFragment : Fragment
	{
		SignUpViewModel viewModel;
		TextView headerText;
		Button nextButton;


		public SignUpFragment (SignUpViewModel viewModel) : base()
		{
			this.viewModel = viewModel;
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}

		/// <summary>
		/// The rows are parallel: textN, labelN and layoutN for the same N are configured together
		/// from the matching LineOne…LineFour of the view model's data.
		/// </summary>
		LinearLayout linearLayout;
		EditText text1;
		EditText text2;
		EditText text3;
		EditText text4;

		TextView label1;
		TextView label2;
		TextView label3;
		TextView label4;

		LinearLayout layout1;
		LinearLayout layout2;
		LinearLayout layout3;
		LinearLayout layout4;

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate (Resource.Layout.fragment_signup2, container, false);
            view.ApplyFontRecursively();
			// Subscribed for this view only; OnDestroyView removes them again.
			viewModel.StateChanged += ViewModel_StateChanged;
			viewModel.VerificationFinished += ViewModel_VerificationFinished;

			headerText = view.FindViewById<TextView>(Resource.Id.headerText);
			nextButton = view.FindViewById<Button>(Resource.Id.nextButton);
			nextButton.Click += NextButtonClicked;

			text1 = view.FindViewById<EditText>(Resource.Id.firstTextField);
			text2 = view.FindViewById<EditText>(Resource.Id.secondTextField);
			text3 = view.FindViewById<EditText>(Resource.Id.thirdTextField);
			text4 = view.FindViewById<EditText>(Resource.Id.fourthTextField);

			label1 = view.FindViewById<TextView>(Resource.Id.firstTextFieldLabel);
			label2 = view.FindViewById<TextView>(Resource.Id.secondTextFieldLabel);
			label3 = view.FindViewById<TextView>(Resource.Id.thirdTextFieldLabel);
			label4 = view.FindViewById<TextView>(Resource.Id.fourthTextFieldLabel);

			layout1 = view.FindViewById<LinearLayout>(Resource.Id.firstLayout);
			layout2 = view.FindViewById<LinearLayout>(Resource.Id.secondLayout);
			layout3 = view.FindViewById<LinearLayout>(Resource.Id.thirdLayout);
			layout4 = view.FindViewById<LinearLayout>(Resource.Id.fourthLayout);

			var backButton = view.FindViewById<ImageButton>(Resource.Id.backButton);
            var iconColor = Constants.DealBlue.AndroidColor;
            // A copy of DealBlue at alpha 128 is passed to BuildImageButton along with the full
            // DealBlue, so each icon button has a faded color and a full color.
            iconColor.A = 128;
            AndroidUtilities.BuildImageButton(backButton, Resource.Drawable.back_icon, iconColor, Constants.DealBlue.AndroidColor);
			backButton.Click += (object sender, EventArgs e) => {
				Activity.OnBackPressed();
				};

			var infoButton = view.FindViewById<ImageButton>(Resource.Id.signup_help_button);
            AndroidUtilities.BuildImageButton(infoButton, Resource.Drawable.needhelp_icon, iconColor, Constants.DealBlue.AndroidColor);
			infoButton.Click += (object sender, EventArgs e) => {
				// A new popup is built on each click. Any menu item opens the email chooser with a
				// preset subject and body, because the handler does not check which item was
				// picked.
				var popup = new PopupMenu(Activity, infoButton);
				popup.Inflate(Resource.Menu.popup_menu);
				popup.MenuItemClick += delegate(object s, PopupMenu.MenuItemClickEventArgs ev) {
					Intent email = new Intent(Intent.ActionSendto, Android.Net.Uri.FromParts ("mailto","info@app-support.example", null));
					email.PutExtra(Intent.ExtraSubject, "I'm Having Trouble Registering or Logging In");
					email.PutExtra(Intent.ExtraText, "These are my problems: ");
					StartActivity(Intent.CreateChooser(email, "Send email..."));
				} ;
				popup.Show();
			};

			linearLayout = view.FindViewById<LinearLayout>(Resource.Id.linearLayout);

			ImageView v = view.FindViewById<ImageView> (Resource.Id.loginView);
			PorterDuffColorFilter filter = new PorterDuffColorFilter (Color.Black, PorterDuff.Mode.SrcAtop);

			v.SetColorFilter (filter);
			view.RequestFocus ();

			// UpdateView writes into the header, button and rows, so it must run after all of them
			// are found above.
			UpdateView (view);
			return view;
		}


		public override void OnDestroyView ()
		{
			base.OnDestroyView ();
			viewModel.StateChanged -= ViewModel_StateChanged;
			viewModel.VerificationFinished -= ViewModel_VerificationFinished;
		}

		public event EventHandler VerificationFinished;
		void ViewModel_VerificationFinished (object sender, EventArgs e)
		{
			// Passes on the view model's original sender and args unchanged.
			VerificationFinished (sender, e);
		}

		void ViewModel_StateChanged (object sender, SignUpViewModel.State state)
		{
			// Over 500 ms, the first half turns the form from 0 to 90 degrees and fades it from 1
			// to 0. The second half goes from 270 to 360 degrees, which is -90 to 0 on screen, and
			// fades it back in. Example: fraction 0.25 gives rotation 45 and alpha 0.5; fraction
			// 0.75 gives rotation 315 and alpha 0.5.
			ValueAnimator animator = ValueAnimator.OfFloat (0, 1);
			animator.SetDuration (500);
			animator.SetInterpolator (new AccelerateDecelerateInterpolator ());
			// This is local to each animation. UpdateView then runs once per state change, on the
			// first frame at or past the midpoint, while the form is edge-on and invisible.
			bool switched = false;
			animator.Update += (s, e) => {
				float alpha = 1;
				float rotation = 0;
				if (e.Animation.AnimatedFraction < .5f) {
					rotation = e.Animation.AnimatedFraction * 180;
					alpha = 1 - e.Animation.AnimatedFraction * 2;

				} else {
					if (!switched) {
						UpdateView (View);
						switched = true;
					}
					rotation = 270 + (e.Animation.AnimatedFraction - .5f) * 180;
					alpha = (e.Animation.AnimatedFraction - .5f) * 2;
				}
                // The header and button only fade. Only linearLayout rotates.
                nextButton.Alpha = headerText.Alpha = linearLayout.Alpha = alpha;
			
				
				linearLayout.RotationY = rotation;
			};

			animator.AnimationEnd += (a, b) => {
				if (viewModel.CurrentState == SignUpViewModel.State.ExistingUser) {
				}
			};

			animator.Start ();
		}

		void NextButtonClicked (object sender, EventArgs e)
		{
			// All four field texts are sent in row order on every press.
			viewModel.NextButtonClicked (text1.Text, text2.Text, text3.Text, text4.Text);
		}

		void UpdateView (View v)
		{
			var data = viewModel.GetView ();
            headerText.TextFormatted = AndroidUtilities.GetFormattedText(data.HeaderText);
            nextButton.Text = data.ButtonText;

            AndroidUtilities.ConfigureEditText(text1, label1, layout1, data.LineOne);
            AndroidUtilities.ConfigureEditText(text2, label2, layout2, data.LineTwo);
            AndroidUtilities.ConfigureEditText(text3, label3, layout3, data.LineThree);
            AndroidUtilities.ConfigureEditText(text4, label4, layout4, data.LineFour);
		}
	}
}
