/*
 * Shows the details screen for one hotspot from an IHotspotDetailsViewModel. The screen has a
 * header card, an image carousel, ordered info blurbs with an optional small map, and a bottom bar
 * with a deal button and a friends-visibility switch. The constructor wires the view model's
 * callback properties to modal navigation or to opening a URL with an Android view intent.
 * OnCreateView builds the UI and subscribes to view-model and follow-state events, and
 * OnDestroyView removes those subscriptions. Pressing the deal button may first show a one-time
 * tutorial and, for sponsored events, a confirmation dialog before CheckinForDeal runs. The view
 * model's CheckinSucceeded and PaymentNeeded events then push a redemption screen, go back, or
 * open a payment modal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using HotspotShared;

namespace HotspotAndroid
{
    public class HotspotDetailsFragment : PageFragmentBase
    {
        /// <summary>
        /// Set once in the constructor and read by every handler. Its runtime type is tested as
        /// SponsoredEventViewModel or VenueViewModel to choose between the event flow and the venue
        /// flow.
        /// </summary>
        private IHotspotDetailsViewModel viewModel;

        public HotspotDetailsFragment(IHotspotDetailsViewModel viewModel) : base()
        {
            this.viewModel = viewModel;

            // These callbacks let the view model ask for UI actions. The FAQ opens modally, and
            // the two URL handlers open the view model's URL with an ACTION_VIEW intent, which
            // Android routes to whatever app can show it.
            viewModel.ReadFAQHandler = () =>
            {
                OnNavigationRequested(new NavigationRequestEventArgs
                {
                    NavType = NavigationRequestEventArgs.NavigationType.Modal,
                    NewFragment = new FAQFragment()
                });
            };

            viewModel.ViewOnYelpHandler = () =>
            {
                var url = viewModel.YelpUrl;
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                // Starts the intent through the hosting Activity, so the handler needs the
                // fragment to be attached when the view model calls it.
                Activity.StartActivity(intent);
            };

            viewModel.ViewOnFacebookHandler = () =>
            {
                var url = viewModel.FacebookUrl;
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                Activity.StartActivity(intent);
            };
        }

        /// <summary>
        /// A static, fixed tag, so callers can find this fragment by tag without holding an
        /// instance; GetTag returns the same value.
        /// </summary>
        public static string TagName
        {
            get { return "DetailsFragment"; }
        }

        public override string GetTag ()
        {
            return TagName;
        }

        /// <summary>
        /// Inflates one blurb into rootLayout and returns its view wrapper. A Directions blurb is
        /// cast unchecked, so its data must be a MapBlurbViewData. It then gets a lite-mode map
        /// with all gestures off, centred on the location at Constants.MapStartingZoomLevel, plus a
        /// marker and the address text.
        /// </summary>
        private InfoBlurbView AddBlurb(LayoutInflater inflater, InfoBlurbPresModel viewData, LinearLayout rootLayout)
        {
            var blurbView = InfoBlurbView.InitView(inflater, viewData, v2: true);
            rootLayout.AddView (blurbView.RootView);
            if (viewData.Type == InfoBlurbPresModel.InfoType.Directions)
            {
                var mapData = (MapBlurbViewData)viewData;

                var latLong = new Android.Gms.Maps.Model.LatLng (mapData.Location.Latitude, mapData.Location.Longitude);
                var mapOptions = new Android.Gms.Maps.GoogleMapOptions ()
                    .InvokeLiteMode(true)
                    .InvokeCamera(new Android.Gms.Maps.Model.CameraPosition(latLong, Constants.MapStartingZoomLevel, 0, 0))
                    .InvokeRotateGesturesEnabled (false)
                    .InvokeScrollGesturesEnabled (false)
                    .InvokeTiltGesturesEnabled (false)
                    .InvokeZoomGesturesEnabled (false);
                var mapFragment = Android.Gms.Maps.MapFragment.NewInstance (mapOptions);
                // Uses the child fragment manager, so the map fragment lives and dies with this
                // fragment. The blurb view is already added to rootLayout, so the mapContainer id
                // exists inside this fragment's view hierarchy.
                var transaction = ChildFragmentManager.BeginTransaction();
                transaction.Replace(Resource.Id.mapContainer, mapFragment);
                transaction.Commit ();
                // Fragment transactions commit asynchronously, so marker setup is passed as a
                // callback to InvokeWhenMapReady together with the map fragment instead of running
                // now.
                AndroidUtilities.InvokeWhenMapReady (map =>
                    {
                        // Clears the map first so only this one marker shows. The marker is flat
                        // and its default pin is tinted with mapData.Color.Hue().
                        map.Clear();
                        var markerOptions = new Android.Gms.Maps.Model.MarkerOptions ()
                            .SetPosition(latLong)
                            .Flat(true)
                            .SetIcon(Android.Gms.Maps.Model.BitmapDescriptorFactory.DefaultMarker (
                                mapData.Color.Hue()));
                        map.AddMarker (markerOptions);
                    }, mapFragment);

                var text = (TextView)blurbView.RootView.FindViewById (Resource.Id.locationAddress);
                text.Text = mapData.Address;
            }
            return blurbView;
        }
        /// <summary>
        /// Builds the screen in this order: header card, carousel, follow-state subscription,
        /// blurbs with dividers, switch and settings button, bottom bar, and deal subscriptions.
        /// NotifyDetailsViewed runs once per view creation, not once per fragment instance.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflate the layout for this fragment
            View view = inflater.Inflate(Resource.Layout.hotspot_details, container, false);
            view.ApplyFontRecursively ();
            viewModel.NotifyDetailsViewed ();

            // set the header card info
            var detailsView = viewModel.GetDetailsView();
            var cardView = view.FindViewById<View>(Resource.Id.detailsHeaderCard);
            var listItemView = viewModel.GetListItemView();
            // Clears these two fields on the object returned by GetListItemView before giving it
            // to the header card, so the card leaves them out.
            listItemView.Description = null;
            listItemView.TimeDescription = null;
            cardView.SetCardViewData(listItemView, true);

            // set up image(s) carousel
            var imageSwipeContainer = view.FindViewById<SwipeableView>(Resource.Id.detailsLocationImageSwipeContainer);
            // The single background URL goes first and the multiple URLs follow it, so the main
            // image is page 0 of PhotosPagerAdapter. Example: one background URL plus three extra
            // URLs gives four pages. If neither flag is set, no adapter is assigned and the
            // container shows only its background colour.
            if (listItemView.HasBackgroundUrl || listItemView.HasMultipleBackgroundUrls)
            {
                var imageUrls = new List<string>();
                if (listItemView.HasBackgroundUrl)
                {
                    imageUrls.Add (listItemView.BackgroundUrl);
                }
                if (listItemView.HasMultipleBackgroundUrls)
                {
                    imageUrls.AddRange (listItemView.BackgroundUrls);
                }
                var pagerAdapter = new PhotosPagerAdapter (imageUrls, listItemView);
                imageSwipeContainer.SetAdapter (pagerAdapter);
            }
            imageSwipeContainer.SetBackgroundColor (Constants.ExtraLightGray.AndroidColor);
            imageSwipeContainer.SetShowBottomOpacity (true);

            // Subscribed for this view only; OnDestroyView removes it again.
            followStateChanged = (sender, e) => 
            {
                // Asks the view model again for the list item and redraws the card, so the follow
                // state shown stays current while this view exists.
                cardView.SetCardViewData(viewModel.GetListItemView(), true);
            };
            FavoriteFeedViewModel.Instance.FollowStateChanged += followStateChanged;

            // set up all info blurbs
            var blurbContainer = view.FindViewById<LinearLayout>(Resource.Id.detailsBlurbsLayout);
            // Fixes the display order of the blurbs. A type is shown only if
            // detailsView.InfoBlurbs has an entry for it, and entries of types not listed here
            // never appear.
            var categories = new List<InfoBlurbPresModel.InfoType>
            {
                InfoBlurbPresModel.InfoType.EventExplaination,
                InfoBlurbPresModel.InfoType.TheVenue,
                InfoBlurbPresModel.InfoType.TheDeal,
                InfoBlurbPresModel.InfoType.HappyHour,
                InfoBlurbPresModel.InfoType.HowThisWorks,
                InfoBlurbPresModel.InfoType.Directions
            };
            var totalBlurbs = 0;
            // Counts the listed types that will be shown, so no divider is added after the last
            // blurb. Example: with TheVenue, TheDeal and Directions present, shownBlurbs is 3 and
            // dividers follow only the first two blurbs.
            var shownBlurbs = categories.Count (detailsView.InfoBlurbs.ContainsKey);
            foreach(var type in categories)
            {
                if (!detailsView.InfoBlurbs.ContainsKey (type))
                    continue;
                totalBlurbs++;
                AddBlurb(inflater, detailsView.InfoBlurbs[type], blurbContainer);
                // add a divider / separtor in-between all the blurbs
                if (totalBlurbs != shownBlurbs)
                {
                    // The divider is inflated without a parent, so AddView is given explicit
                    // layout params: match-parent width and wrap-content height.
                    var divider = inflater.Inflate(Resource.Layout.faq_divider, null);
                    blurbContainer.AddView(divider, new ViewGroup.LayoutParams(
                        ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
                }
            }

            var publicSwitch = view.FindViewById<Switch>(Resource.Id.publicFriendsSwitch);
            publicSwitch.CheckedChange += SwitchPublicButton_CheckedChange;

            var publicSettingsButton = view.FindViewById<ImageButton>(Resource.Id.publicFriendsButton);
            publicSettingsButton.BuildImageButton (Resource.Drawable.settings_button, 
                Constants.LightGray.AndroidColor, Constants.DarkGray.AndroidColor);
            publicSettingsButton.Click += PublicSettingsButton_Click;

            // Passes the inflated view explicitly because the fragment's View property is not set
            // until OnCreateView returns. Later calls from the switch handler use View instead.
            UpdateBottomBar(view);

            // set up deal stuff
            if (viewModel != null)
            {
                // These subscriptions are removed again in OnDestroyView. The null check comes too
                // late to guard the earlier uses of viewModel.
                viewModel.CheckinSucceeded += DealVm_CheckinSucceeded;
                viewModel.PaymentNeeded += ViewModel_PaymentNeeded;
                var dealButton = view.FindViewById<Button> (Resource.Id.dealButton);
                // A click starts the check-in flow in GetDealButton_Click.
                dealButton.Click += GetDealButton_Click;
            }

            return view;
        }

        /// <summary>
        /// Holds the exact delegate added in OnCreateView so OnDestroyView can remove that same
        /// instance; a new lambda would not match it. Each view creation overwrites this field with
        /// a new handler.
        /// </summary>
        EventHandler<FavoriteFeedViewModel.FollowStateChangedEventArgs> followStateChanged;

        /// <summary>
        /// Removes the three subscriptions made in OnCreateView. The view model and
        /// FavoriteFeedViewModel.Instance outlive this view, and without this step they would keep
        /// calling into a destroyed view.
        /// </summary>
        public override void OnDestroyView ()
        {
            base.OnDestroyView ();
            viewModel.CheckinSucceeded -= DealVm_CheckinSucceeded;
            viewModel.PaymentNeeded -= ViewModel_PaymentNeeded;
            FavoriteFeedViewModel.Instance.FollowStateChanged -= followStateChanged;
        }

        /// <summary>
        /// Opens the save-payment screen modally, passing the event model when the view model is a
        /// SponsoredEventViewModel. When the payment screen reports success, PaymentAdded is called
        /// on this fragment's view model.
        /// </summary>
        void ViewModel_PaymentNeeded (object sender, EventArgs e)
        {
            var eventModel = viewModel as SponsoredEventViewModel;
            var nextFrag = eventModel == null ? new SavePaymentFragment () : 
                new SavePaymentFragment (eventModel);
            nextFrag.PaymentAddedSuccessfully += delegate {
                viewModel.PaymentAdded ();
            };
            OnNavigationRequested (new NavigationRequestEventArgs () {
                NavType = NavigationRequestEventArgs.NavigationType.Modal,
                NewFragment = nextFrag
            });
        }

        /// <summary>
        /// Runs doneHandler straight away, unless this is a first Friends check-in and the
        /// tutorial has not been seen yet. In that case doneHandler runs only if the tutorial is
        /// confirmed.
        /// </summary>
        private void ShowPublicSettingsDialog(Action doneHandler)
        {
            // Read on every call, so once a confirmation sets it to true below, later check-ins
            // skip the tutorial.
            var tutorialShown = Settings.CheckinPublicityShown;

            // show a tutorial if it's the first checkin and they haven't seen the modal yet
            if (!tutorialShown && viewModel.Publicity == CheckinPublicity.Friends)
            {
                var fragment = new ManageFriendsTutorialFragment();
                var transaction = FragmentManager.BeginTransaction();
                fragment.Show(transaction, "dialog_fragment");

                // Only the first DialogDismissed call acts, so doneHandler cannot run twice for
                // one dialog.
                var handledDismiss = false;
                fragment.DialogDismissed += (object sender, bool e) => 
                    {
                        if (handledDismiss) 
                            return;
                        handledDismiss = true;

                        if (e) //user didn't cancel out of the dialog
                        {
                            // The flag is stored only on confirmation. If the user cancels, there
                            // is no check-in and the tutorial appears again on the next press of
                            // the deal button.
                            Settings.CheckinPublicityShown = true;
                            doneHandler();
                        }
                    };
            }
            else
            {
                doneHandler ();
            }
        }

        void PublicSettingsButton_Click (object sender, EventArgs e)
        {
            OnNavigationRequested(new NavigationRequestEventArgs()
            {
                NavType = NavigationRequestEventArgs.NavigationType.Modal,
                NewFragment = new ManageFriendsFragment(ManageFriendsViewModel.Instance)
            });
        }

        void SwitchPublicButton_CheckedChange (object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Checked maps to Friends and unchecked to OnlyMe. The bottom bar is redrawn so it
            // reflects the new setting.
            viewModel.Publicity = e.IsChecked ? CheckinPublicity.Friends : CheckinPublicity.OnlyMe;
            UpdateBottomBar (View);
        }

        /// <summary>
        /// Reads a fresh details view and applies all of it to the bottom bar: check mark and help
        /// visibility, message, spacer height, enabled state, and the button label or hiding. It
        /// runs on each switch change, so every value is set each time. SetOnClickListener replaces
        /// the help button's earlier listener rather than adding another one.
        /// </summary>
        private void UpdateBottomBar(View view)
        {
            var detailsView = viewModel.GetDetailsView();
            var dealButton = view.FindViewById<Button>(Resource.Id.dealButton);
            dealButton.SetBackgroundResource(Resource.Drawable.MediumBlue);

            var publicSwitch = view.FindViewById<Switch>(Resource.Id.publicFriendsSwitch);
            var bottomBarAddition = view.FindViewById(Resource.Id.bottomBarAddition);

            var checkinCheckMark = view.FindViewById<ImageView>(Resource.Id.checkinCheckMark);
            checkinCheckMark.Visibility = detailsView.CheckInCheckVisible ? 
                ViewStates.Visible : ViewStates.Gone;

            var checkInLabel = view.FindViewById<TextView>(Resource.Id.checkinLabel);
            checkInLabel.Text = detailsView.CheckInMessage;

            var checkInHelp = view.FindViewById<ImageButton>(Resource.Id.checkinHelpButton);
            checkInHelp.Visibility = detailsView.CheckInHelpVisible ? 
                ViewStates.Visible : ViewStates.Gone;

            var bottomSpacer = view.FindViewById<LinearLayout>(Resource.Id.bottomSpacer);
            // The spacer is 40 dp when the help button or the check mark is visible, and 6 dp
            // otherwise. DipToPixels converts dp to pixels using the Activity's display.
            if (detailsView.CheckInHelpVisible || detailsView.CheckInCheckVisible)
            {
                bottomSpacer.LayoutParameters.Height = AndroidUtilities.DipToPixels(Activity, 40);
            }
            else
            {
                bottomSpacer.LayoutParameters.Height = AndroidUtilities.DipToPixels(Activity, 6);
            }

            if (detailsView.BottomButtonEnabled)
            {
                // The deal button and the switch are always enabled or disabled together. In the
                // disabled state both are dimmed to 60% opacity.
                dealButton.Alpha = publicSwitch.Alpha = 1;
                dealButton.Enabled = publicSwitch.Enabled = true;
            }
            else
            {
                dealButton.Alpha = publicSwitch.Alpha = 0.6f;
                dealButton.Enabled = publicSwitch.Enabled = false;
            }

            checkInHelp.BuildImageButton (Resource.Drawable.question_icon, 
                Constants.LightGray.AndroidColor, Constants.DarkGray.AndroidColor);
            // The help dialog content comes from WhatsThisPresModel.GetEventModel. Its FAQ link
            // opens the FAQ modally, the same way ReadFAQHandler does.
            checkInHelp.SetOnClickListener(new ActionClickListener(() =>
            {
                var whatsThis = WhatsThisPresModel.GetEventModel();
                var transaction = FragmentManager.BeginTransaction();
                var fragment = new WhatsThisDialogFragment (whatsThis);
                fragment.ShowFAQ += (s1, e1) => 
                    OnNavigationRequested (new NavigationRequestEventArgs {
                        NavType = NavigationRequestEventArgs.NavigationType.Modal,
                        NewFragment = new FAQFragment ()
                    });
                fragment.Show(transaction, "dialog_fragment");
            }));

            // MonoDroid bug: http://bugzilla.xamarin.com/show_bug.cgi?id=19900
            publicSwitch.ThumbDrawable = AndroidUtilities.BuildSwitchThumb ();

            var bottomButton = view.FindViewById<TextView>(Resource.Id.dealButtonLabel);
            // When the button is visible it takes BottomButtonLabel, and the dealButtonLabel text
            // view shows PublicityDescription as a spannable. Otherwise the button and
            // bottomBarAddition are set to Gone.
            if (detailsView.IsBottomButtonVisible)
            {
                dealButton.Text = detailsView.BottomButtonLabel;
                bottomButton.TextFormatted = detailsView.PublicityDescription.ToSpannable();
            }
            else
            {
                dealButton.Visibility = ViewStates.Gone;
                bottomBarAddition.Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// A non-null response means success: a DealRedemptionViewModel is built from the beacon id
        /// and the view model as a VenueViewModel (null if it is not one), and the redemption
        /// screen is pushed with its navigation forwarded. A null response raises DataReloadNeeded,
        /// then navigates back. For a sponsored event it then pushes an event redemption screen
        /// after the back step.
        /// </summary>
        void DealVm_CheckinSucceeded(object sender, CheckinApiResponse e)
        {
            if (e != null)
            {
                var dealVm = new DealRedemptionViewModel(e.beacon.id, viewModel as VenueViewModel);
                var nextFrag = new DealRedemptionFragment(dealVm, Activity);
                nextFrag.NavigationRequested += (s1, e1) => OnNavigationRequested(e1);
                OnNavigationRequested(new NavigationRequestEventArgs() { NavType = NavigationRequestEventArgs.NavigationType.Push, NewFragment = nextFrag });
            }
            else
            {
                // deal failed for some reason, go back
                DataReloadNeeded(this, null);
                OnNavigationRequested(new NavigationRequestEventArgs() { NavType = NavigationRequestEventArgs.NavigationType.Back});

                // Handle live hotspots
                var eventModel = viewModel as SponsoredEventViewModel;
                if (eventModel != null)
                {
                    var redemptionVm = new EventRedemptionViewModel (eventModel);
                    var redemptionFragment = new RedemptionWrapperFragment (new DealRedemptionFragment (redemptionVm,
                        Activity));
                    redemptionFragment.NavigationRequested += (s1, e1) => OnNavigationRequested (e1);
                    OnNavigationRequested (new NavigationRequestEventArgs () {
                        NavType = NavigationRequestEventArgs.NavigationType.Push,
                        NewFragment = redemptionFragment
                    });
                }
            }
        }

        /// <summary>
        /// Raised only on a failed check-in, just before the back navigation, so the host can
        /// reload its data.
        /// </summary>
        public event EventHandler DataReloadNeeded;

        /// <summary>
        /// Runs after the optional tutorial. A sponsored event needs a confirmation dialog, and
        /// only a first dismissal with confirmed true calls CheckinForDeal; other view models check
        /// in directly. The outcome is then handled by the CheckinSucceeded and PaymentNeeded
        /// handlers subscribed in OnCreateView.
        /// </summary>
        void GetDealButton_Click(object sender, EventArgs e)
        {
            ShowPublicSettingsDialog(() =>
                {
                    var sponsoredEventModel = viewModel as SponsoredEventViewModel;
                    if (sponsoredEventModel != null)
                    {
                        var transaction = FragmentManager.BeginTransaction ();
                        var fragment = new EventRedemptionConfirmationDialogFragment
                            (sponsoredEventModel);
                        var handledDismiss = false;
                        fragment.DialogDismissed += (s, confirmed) => 
                        {
                            if (handledDismiss) {
                                return;
                            }
                            handledDismiss = true;
                            if (confirmed) {
                                sponsoredEventModel.CheckinForDeal ();
                            }
                        };
                        fragment.Show(transaction, "confirmation_dialog");
                    }
                    else
                    {
                        viewModel.CheckinForDeal();
                    }
                });
        }

        public override NavigationBarPresModel GetNavigationBarView ()
        {
            return viewModel.GetNavigationBar ();
        }
    }
}
