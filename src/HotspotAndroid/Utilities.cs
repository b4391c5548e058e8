/*
 * Provides Android UI building blocks: two dialog fragments, a view-based pager adapter, a paged
 * view with dot indicators, a segmented button row, a JavaScript bridge and the fragment that
 * hosts a local web app through it, a two-tab wrapper fragment, and a pager that ignores touch. In
 * the confirmation dialog, SegmentView taps raise IndexSelected, which sets the tip percentage and
 * refreshes the text. In the web fragment, the page calls the bridge with JSON, MessageArgs parses
 * it, and the fragment reacts on the UI thread. A picture request then runs a chooser; its result
 * is copied or scanned, cropped and uploaded in the background, and the image URL is sent back to
 * the page through RunJs. TinderProfileFragment's static _file and _dir, and SwipeableView's
 * static s_currentIndex, are shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using Android.OS;
using HotspotShared;
using Newtonsoft.Json.Linq;
using Android.Webkit;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.IO;
using Android.Graphics;
using Android.Net;
using Android.Provider;
using Java.Interop;
using Object = Java.Lang.Object;
using File = Java.IO.File;
using Android.Media;

namespace HotspotAndroid
{
    /// <summary>
    /// Builds its title, body and button text from the pres model passed in. The FAQ link closes
    /// the dialog and then hands off to whoever listens on ShowFAQ.
    /// </summary>
    public class WhatsThisDialogFragment : DialogFragment
    {
        private WhatsThisPresModel presModel;

        public WhatsThisDialogFragment(WhatsThisPresModel presModel)
        {
            this.presModel = presModel;
        }

        public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // Android requires window features to be requested before content is set, so the title
            // bar is removed here, before the inflated view becomes the dialog's content.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle); 
            var view = inflater.Inflate(Resource.Layout.dialog_whats_this, container, false);
            view.ApplyFontRecursively();

            var dismissButton = view.FindViewById<Button>(Resource.Id.dialog_whats_this_dismiss);
            dismissButton.Text = presModel.ButtonText;
            dismissButton.Click += DismissButton_Click;

            var title = view.FindViewById<TextView>(Resource.Id.dialog_whats_this_title);
            title.Text = presModel.Title;

            var body = view.FindViewById<TextView>(Resource.Id.dialog_whats_this_body);
            body.Text = presModel.Body;

            
            var faqView = view.FindViewById<ClickableTextView>(Resource.Id.dialog_whats_this_faq);
            faqView.SetColors(Constants.DealBlue.AndroidColor, Constants.MiddleGray.AndroidColor);
            // Dismiss runs before ShowFAQ is raised, so the FAQ never opens on top of this dialog.
            // ShowFAQ is invoked directly, so a handler has to be attached before the link is
            // tapped.
            faqView.Click += (sender, e) => {
                Dismiss();
                this.ShowFAQ(this, null);
            };

            return view;
        }

        void DismissButton_Click (object sender, EventArgs e)
        {
            Dismiss();
        }

        public event EventHandler ShowFAQ;
    }



    /// <summary>
    /// Serves a fixed list of already-built views as pages. Each view is wired once, in the
    /// constructor, to report its own position through ItemClicked.
    /// </summary>
    public class SwipeableViewPager : PagerAdapter
    {
        public event EventHandler<int> ItemClicked;

        List<View> views;

        public SwipeableViewPager(List<View> views) {
            this.views = views;

            for (int i = 0; i < views.Count; i++) {
                var view = views[i];
                // A C# for-loop variable is shared across iterations, so each closure needs its
                // own copy. With three views and no copy, every click would report 3.
                var capture = i;
                view.SetOnClickListener(new ActionClickListener(() => {
                    // With no subscriber, the click is simply ignored.
                    if (ItemClicked != null)
                        ItemClicked(this, capture);                        
                }));
            }
        }

        /// <summary>
        /// InstantiateItem returns the page view itself as the key, so an identity comparison is
        /// enough.
        /// </summary>
        public override bool IsViewFromObject(Android.Views.View view, Java.Lang.Object objectValue)
        {
            return view == objectValue;
        }

        public override int Count {
            get { return this.views.Count; }
        }

        /// <summary>
        /// The older View-based overload forwards to the ViewGroup overload. The `as` cast gives
        /// null when the container isn't a ViewGroup.
        /// </summary>
        public override Java.Lang.Object InstantiateItem(View container, int position)
        {
            return InstantiateItem(container as ViewGroup, position);
        }

        /// <summary>
        /// The same View instance is reused every time its page comes back. Android won't add a
        /// view that already has a parent, so DestroyItem must have removed it first.
        /// </summary>
        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            View view = this.views[position];
            container.AddView(view, new ViewGroup.LayoutParams(
                    ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

            return view;
        }

        public override void DestroyItem(View container, int position, Java.Lang.Object objectValue)
        {
            DestroyItem(container as ViewGroup, position, objectValue);
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue)
        {
            // The key is the view returned by InstantiateItem, so it can be cast back and
            // detached.
            container.RemoveView((View) objectValue);
        }
    }

    /// <summary>
    /// Layers a ViewPager under a centered row of dots, one dot per page, and lights the dot
    /// nearest the current scroll position.
    /// </summary>
    [Register("com/Hotspot/SwipeableView")]
    public class SwipeableView : RelativeLayout
    {
        ViewPager pager;
        List<ImageView> dots = new List<ImageView>();
        LinearLayout dotContainer;
        int currentIndex;
        /// <summary>
        /// Static, so it holds the last page shown by any instance. With UseStaticIndex set, a new
        /// instance can reopen on that page.
        /// </summary>
        static int s_currentIndex;
        PagerAdapter adapter;
        LinearLayout bottomBar;

        public SwipeableView(Context context) : base(context) { Initialize (); }
        public SwipeableView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { Initialize(); }
        public SwipeableView(Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize(); }

        /// <summary>
        /// The pager is added first and the dot row second. RelativeLayout draws later children on
        /// top, so the dots sit over the pages, 15dp tall and 5dp above the bottom edge.
        /// </summary>
        void Initialize() {
            UseStaticIndex = false;
            pager = new ViewPager(this.Context);
            this.AddView(pager, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

            dotContainer = new LinearLayout(this.Context);
            var layoutDotContainer = new RelativeLayout.LayoutParams(
                ViewGroup.LayoutParams.WrapContent, 
                AndroidUtilities.DipToPixels(this.Context, 15));
            layoutDotContainer.AddRule(LayoutRules.AlignParentBottom);
            layoutDotContainer.AddRule(LayoutRules.CenterHorizontal);
            layoutDotContainer.BottomMargin = AndroidUtilities.DipToPixels(this.Context, 5);
            this.AddView(dotContainer, layoutDotContainer);

            // Keeps up to five pages on each side of the current one attached instead of
            // destroying them.
            pager.OffscreenPageLimit = 5;

            //Prior to api 21 there is a bug in the set current item function.  Thus in order to track the current item, I set pages scrolled to a variable then have to round it.
            pager.PageScrolled += (sender, e) => {
                // Position plus fractional offset, rounded, switches the dot once a drag passes
                // halfway. For example, 1 + 0.6 = 1.6 rounds to 2. Math.Round uses banker's
                // rounding, so exactly 1.5 goes to 2 and 0.5 goes to 0.
                var index = e.Position + e.PositionOffset;
                var roundedIndex = (int) Math.Round(index);
                SetDotIndex(roundedIndex);
            };
        }

        public bool UseStaticIndex {
            get;
            set;
        }

        /// <summary>
        /// The static index is restored only when it fits the new adapter. For example, a stored 4
        /// with 3 pages leaves currentIndex as it was. Either way, PerformLayout then rebuilds the
        /// dots.
        /// </summary>
        public void SetAdapter(PagerAdapter adapter) {
            this.adapter = adapter;
            if (UseStaticIndex && s_currentIndex < this.adapter.Count)
                currentIndex = s_currentIndex;
            
            PerformLayout();
            
        }

        /// <summary>
        /// Inserts a 25dp, half-transparent black strip at child index 1, after the pager at 0 and
        /// before the dot row, so it shades the pages but not the dots. It is created once; passing
        /// false doesn't remove an existing strip.
        /// </summary>
        public void SetShowBottomOpacity(bool show) {
            if (show && bottomBar == null) {
                var heightOfOpacity = AndroidUtilities.DipToPixels(Context, 25);
                bottomBar = new LinearLayout(Context);
                bottomBar.SetBackgroundColor(Android.Graphics.Color.Black);
                bottomBar.Alpha = 0.5f;
                var bottomBarLayout = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, heightOfOpacity);
                bottomBarLayout.AddRule(LayoutRules.AlignParentBottom);
                AddView(bottomBar, 1, bottomBarLayout);
            }
        }

        //This function needs to be called after the adapter is set.
        void PerformLayout() {
            // The dots are rebuilt from scratch, so calling SetAdapter again replaces the old row
            // instead of adding to it.
            this.dotContainer.RemoveAllViews();

            this.dots = new List<ImageView>();
            for (var i = 0; i < this.adapter.Count; i++) {
                var item = new ImageView(Context);
                // SrcAtop tints the dot drawable white while keeping its own alpha shape.
                var colorFilter = new PorterDuffColorFilter(Color.White, PorterDuff.Mode.SrcAtop);
                item.SetColorFilter(colorFilter);
                item.SetImageResource(Resource.Drawable.dot);
                var paddingPixels = AndroidUtilities.DipToPixels(Context, 3);
                item.SetPadding(paddingPixels, 0, paddingPixels, 0);
                var dotSize = AndroidUtilities.DipToPixels(Context, 15);
                LinearLayout.LayoutParams param = new LinearLayout.LayoutParams(dotSize, dotSize);

                this.dotContainer.AddView(item, param);
                this.dots.Add(item);
            }
                
            // The dots exist before the pager gets its adapter and index. SetDotIndex runs last,
            // so the restored page's dot is lit even if no scroll event fires.
            this.pager.Adapter = this.adapter;
            this.pager.CurrentItem = currentIndex;
            SetDotIndex(currentIndex);
        }

        //This function will set the dot labeled with the index as "On", and all the other dots to "Off"
        private void SetDotIndex(int index) {
            // The matching dot gets full alpha and every other dot 0.25. An index outside
            // 0..Count-1 dims them all.
            for(var i = 0; i < dots.Count; i++) {
                dots[i].Alpha = i == index ? 1f : 0.25f;
            }

            // Every dot change also updates the shared static index, so the next instance that
            // uses it reopens here.
            s_currentIndex = currentIndex = index;
        }
    }

    /// <summary>
    /// Shows a row of equal-weight buttons, one per label, separated by 1dp orange dividers. The
    /// orange background showing through the 1dp padding forms the outer border.
    /// </summary>
    [Register("com/Hotspot/SegmentView")]
    public class SegmentView : LinearLayout
    {
        public event EventHandler<int> IndexSelected;

        List<Button> buttons;
        List<View> dividers;
        int _selectedIndex = -1;

        public SegmentView(Context context) : base(context) { Initialize(); }
        public SegmentView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { Initialize(); }
        public SegmentView(Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize(); }

        void Initialize() {
            this.SetBackgroundColor(Constants.HotspotOrange.AndroidColor);

            var padding = (int) dividerSize;
            this.SetPadding(padding, padding, padding, padding);
        }

        /// <summary>
        /// One density-independent pixel converted to pixels. It is recomputed on each read from
        /// the current context.
        /// </summary>
        float dividerSize {
            get { return AndroidUtilities.DipToPixels(this.Context, 1); }
        }

        /// <summary>
        /// The setter restyles the buttons on every assignment but raises IndexSelected only when
        /// the value differs. The event is invoked directly, so a handler must exist before a
        /// change. Assigning -1 while it is already -1 raises nothing.
        /// </summary>
        public int SelectedIndex { 
            get {return _selectedIndex;}
            set { 
                bool changed = value != _selectedIndex;
                _selectedIndex = value;

                if (changed)
                    IndexSelected(this, value);

                UpdateButtons();
            }
        }

        public void InitializeButtons(List<String> vals, int selectedIndex = -1) {
            this.buttons = new List<Button>();
            this.dividers = new List<View>();

            foreach (var val in vals) {
                var button = new Button(this.Context);
                button.Text = val;
                button.SetBackgroundColor(Android.Graphics.Color.White);

                button.SetMaxLines(1);
                button.SetTextSize(Android.Util.ComplexUnitType.Dip, 11);
                button.SetTextColor(Constants.DarkGray.AndroidColor);

                buttons.Add(button);
            }

            for (var x = 0; x < buttons.Count; x++) {
                var column = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                // Each button gets weight 1, so the buttons share the row's width equally.
                column.Weight = 1;
                this.AddView(buttons[x], column);

                // A per-iteration copy gives each button's click its own index, for the same
                // closure reason as in SwipeableViewPager.
                var copy = x;
                buttons[x].Click += (sender, e) => SelectedIndex = copy;

                // Dividers go only between buttons, so four labels give three dividers.
                if (x != buttons.Count - 1) {
                    var divider = new View(this.Context);
                    divider.SetBackgroundColor(Constants.HotspotOrange.AndroidColor);

                    var dividerLayout = new LinearLayout.LayoutParams((int) dividerSize, LinearLayout.LayoutParams.MatchParent);
                    AddView(divider, dividerLayout);
                    dividers.Add(divider);
                }
            }

            // With the default -1 and the field starting at -1, no button is highlighted and no
            // event fires.
            SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// The selected button turns orange with white text; every other button returns to white
        /// with dark gray text.
        /// </summary>
        void UpdateButtons() {

            for (var x = 0; x < buttons.Count; x++) {
                var button = buttons[x];

                if (SelectedIndex == x) {
                    button.SetBackgroundColor(Constants.HotspotOrange.AndroidColor);
                    button.SetTextColor(Android.Graphics.Color.White);
                }
                else {
                    button.SetBackgroundColor(Android.Graphics.Color.White);
                    button.SetTextColor(Constants.DarkGray.AndroidColor);
                }
            }
        }
    }

    /// <summary>
    /// Asks for a tip choice before confirming an event payment. Continue is refused until a
    /// segment is picked and otherwise raises DialogDismissed with true.
    /// </summary>
    public class EventRedemptionConfirmationDialogFragment : DialogFragment
    {
        public event EventHandler<bool> DialogDismissed;
        SponsoredEventViewModel viewModel;
        SegmentView segment;

        public EventRedemptionConfirmationDialogFragment(SponsoredEventViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle); 
            var view = inflater.Inflate(Resource.Layout.dialog_confirm_event_payment, container, false);
            view.ApplyFontRecursively();

            var continueButton = view.FindViewById<Button>(Resource.Id.event_confirm_continue_button);
            continueButton.Click += ContinueButton_Click;

            var continueText = view.FindViewById<ClickableTextView>(Resource.Id.event_confirm_dismiss_text);
            continueText.SetColor(Constants.HotspotOrange.AndroidColor);
            continueText.SetTextSize(Android.Util.ComplexUnitType.Dip, 14);
            // Passing a null typeface with Normal style puts the text back on the default typeface
            // at regular weight.
            continueText.SetTypeface(null, Android.Graphics.TypefaceStyle.Normal);
            continueText.Click += DismissButton_Click;

            var descriptionText = view.FindViewById<TextView>(Resource.Id.event_confirm_body);

            segment = view.FindViewById<SegmentView>(Resource.Id.event_tip_selector);
            // The handler is attached before InitializeButtons so it sees any selection the
            // segment makes. Indexes map to 0, .18, .20 and .25, and anything else gives 0.
            // Tapping "20%" (index 2) sets 0.20 and rewrites the description.
            segment.IndexSelected += (sender, e) => {
                viewModel.TipPercentage = e == 0 ? 0 : e == 1 ? .18 : e == 2 ? .20 : e == 3 ? .25 : 0;
                descriptionText.Text = viewModel.ConfirmationText;
            };

            // No initial index is passed, so the segment starts at -1 without raising
            // IndexSelected. That is why the description is set explicitly on the next line.
            segment.InitializeButtons(new List<string>() { "NO TIP", "18%", "20%", "25%" });
            descriptionText.Text = viewModel.ConfirmationText;

            return view;
        }

        void DismissButton_Click (object sender, EventArgs e)
        {
            Dismiss();
        }

        /// <summary>
        /// A SelectedIndex of -1 means no tip was chosen, so the user is prompted and the dialog
        /// stays open.
        /// </summary>
        void ContinueButton_Click (object sender, EventArgs e)
        {
            if (segment.SelectedIndex == -1)
                Utilities.ShowDialog("Please select a tip amount before confirming purchase.", "Select Tip", "OK");
            else {
                DialogDismissed(this, true);
                Dismiss();
            }
        }

        /// <summary>
        /// Dismiss from ContinueButton_Click also ends up here, so a confirmed purchase delivers
        /// true and then false to subscribers; a plain dismissal delivers only false.
        /// </summary>
        public override void OnDismiss(global::Android.Content.IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
            DialogDismissed(this, false);
        }
    }

    /// <summary>
    /// Exposed to page JavaScript. GetState hands the page the JSON string given at construction,
    /// and SendMessage turns page messages into MessageReceived events.
    /// </summary>
    class WebInterface : Object
    {
        public event EventHandler<MessageArgs> MessageReceived;

        public WebInterface(string initialState)
        {
            State = initialState;
        }

        public string State { get; set; }

        /// <summary>
        /// Export makes the method visible to Java, and JavascriptInterface is required for the
        /// page to call it on API 17 and later. WebView calls it on a background thread, not the UI
        /// thread.
        /// </summary>
        [Export, JavascriptInterface]
        public void SendMessage(string msgFromJs)
        {
            MessageReceived (this, new MessageArgs (msgFromJs));
        }

        [Export, JavascriptInterface]
        public string GetState()
        {
            return State;
        }

        /// <summary>
        /// Expects JSON such as {"msg":"showDialog","data":{"title":"T","body":"B"}}. When "data"
        /// is missing or isn't an object, Obj is null.
        /// </summary>
        public class MessageArgs
        {
            public MessageArgs(string msgFromJs)
            {
                var obj = JObject.Parse(msgFromJs);
                this.Msg = obj["msg"].ToString();
                this.Obj = obj["data"] as JObject;
            }

            public string Msg { get; private set; }
            public JObject Obj { get; private set; }
        }
    }

    class LoadingObj {
        public LoadingObj() {}

        public bool isLoading {get;set;}
    }

    /// <summary>
    /// Property names are lower case so that ToObject binds the "title" and "body" keys of a
    /// showDialog payload.
    /// </summary>
    class ShowDialogMessage {
        public ShowDialogMessage() {}

        public string title {get;set;}
        public string body {get;set;}
    }

    /// <summary>
    /// Captures the API token and base URL when the object is built. The page receives whatever
    /// values held then, and later changes don't reach it.
    /// </summary>
    public class WebInterfaceStateBase
    {
        public WebInterfaceStateBase() {
            authToken = HotspotApi.Instance.Token;
            baseUrl = HotspotApi.Instance.BaseUrl;
        }

        public string authToken { get; set; }
        public string baseUrl { get; set; }
    }

    /// <summary>
    /// Serialized with its property names as written, so the page's state JSON carries authToken,
    /// baseUrl and eventId.
    /// </summary>
    public class EventDatingProfile : WebInterfaceStateBase
    {
        public EventDatingProfile() {
        }

        public string eventId {get;set;}
    }

    /// <summary>
    /// Hosts the bundled web app in a WebView. It supplies the event profile as state, and it
    /// answers the page's requests to change the picture, show a dialog or report loading. The
    /// static _file is the photo path shared by ShowSelectPicture and OnActivityResult across
    /// instances.
    /// </summary>
    public class TinderProfileFragment : PageFragmentBase
    {
        Android.Webkit.WebView webView;
        EventDatingProfile eventProfile;

        /// <summary>
        /// Creates file for the photo to be taken to. 
        /// </summary>
        public static Java.IO.File _file;
        /// <summary>
        /// Creates directory for the photo to be taken to. 
        /// </summary>
        public static Java.IO.File _dir;
        public static Bitmap bitmap;

        /// <summary>
        /// The event id is stored now, so the token and base URL are also read from the API
        /// instance at construction time.
        /// </summary>
        public TinderProfileFragment(string eventId, Context c)
        {
            this.eventProfile = new EventDatingProfile ();
            this.eventProfile.eventId = eventId;
        }

        public override NavigationBarPresModel GetNavigationBarView()
        {
            var navModel = new NavigationBarPresModel()
            {
                IsSegmentSwitcherShowing = false,
                HeaderText = "Swipe & Match",
                LeftButton = new NavigationButton() { ButtonType = NavigationButton.ButtonEnum.BackArrow },
            };

            return navModel;
        }

        public override string GetTag()
        {
            return "TinderFragment";
        }

        /// <summary>
        /// The bridge is added before LoadUrl because interfaces take effect on the next page load.
        /// Registering it afterwards would leave _hotspotBridge undefined for the page's scripts.
        /// </summary>
        void LoadWebView() {
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.BuiltInZoomControls = false;
            // NoCache makes the page and its requests load fresh each time.
            webView.Settings.CacheMode = CacheModes.NoCache;
            webView.SetWebViewClient(new BasicWebViewClient ());
            webView.SetWebChromeClient(new ChromeClient());

            var wi = new WebInterface(JsonConvert.SerializeObject(this.eventProfile));
            wi.MessageReceived += (sender, e) => {
                // Bridge calls arrive on a background thread, so work is moved to the UI thread
                // before starting activities or showing dialogs. Unknown messages are ignored, and
                // "loading" is only logged.
                Activity.RunOnUiThread(() => {
                    if(e.Msg == "changePicture") {
                        ShowSelectPicture();
                    } else if (e.Msg == "loading") {
                        Console.WriteLine("Ignoring loading now. WebView should do it itself");
                    } else if(e.Msg == "showDialog") {
                        var obj = e.Obj.ToObject<ShowDialogMessage>();
                        Utilities.ShowDialog(obj.body, obj.title, "OK");
                    }
                });
            };
            webView.AddJavascriptInterface(wi, "_hotspotBridge");
            webView.LoadUrl("file:///android_asset/webapp/index.html");
        }

        /// <summary>
        /// The pictures folder is created whether or not a camera exists, because the captured
        /// photo, a copied gallery pick and the cropped file all go there. Remote WebView debugging
        /// is switched on only for debuggable builds.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The folder holds the camera's photo, a copied gallery pick and the cropped file, so
            // it is made whether or not a camera app exists.
            CreateDirectoryForPictures();

            var view = inflater.Inflate(Resource.Layout.fragment_swipe_and_match, container, false) as LinearLayout;
            webView = view.FindViewById<Android.Webkit.WebView>(Resource.Id.swipe_and_match_web_view);

            if ((Activity.ApplicationInfo.Flags & Android.Content.PM.ApplicationInfoFlags.Debuggable) != 0)
                Android.Webkit.WebView.SetWebContentsDebuggingEnabled(true);

            if(webView.Parent == null) {
                view.AddView(webView, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            }

            return view;
        }

        public override void OnViewCreated (View view, Bundle savedInstanceState)
        {
            base.OnViewCreated (view, savedInstanceState);
            // Defers LoadWebView to a later pass of the message loop, after OnViewCreated has
            // returned.
            view.PostDelayed(() => LoadWebView(), 1);
        }

        public override void OnDestroyView ()
        {
            base.OnDestroyView ();
        }



        void PictureView_Click (object sender, EventArgs e)
        {
            ShowSelectPicture();
        }

        /// <summary>
        /// EvaluateJavascript exists from KitKat (API 19) on. Older versions fall back to loading a
        /// javascript: URL.
        /// </summary>
        void RunJs(string js) {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
                webView.EvaluateJavascript(js, null);
            else 
                webView.LoadUrl("javascript:" + js);
        }

        /// <summary>
        /// Identifies results from the picture chooser, so unrelated results are ignored below.
        /// </summary>
        static readonly int s_choosePictureRequest = 42;

        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode != Result.Ok || requestCode != s_choosePictureRequest)
                return;

            var isCamera = false;
            // A missing result or missing URI means the camera wrote to _file through ExtraOutput.
            // An intent whose action is image capture is also treated as camera. A gallery pick
            // usually returns a content URI with no action, so it counts as not camera.
            if (data == null || data.Data == null)
            {
                isCamera = true;
            }
            else
            {
                if (data.Action == null)
                {
                    isCamera = false;
                }
                else
                {
                    isCamera = data.Action.Equals(MediaStore.ActionImageCapture);
                }
            }


            if (!isCamera)
            {
                // The gallery image is copied into _file, so both paths leave the picture at the
                // same place for cropping.
                var selectedImageUri = data.Data;
                using (var inputStream = Activity.ContentResolver.OpenInputStream(selectedImageUri))
                using (FileStream outputStream = System.IO.File.Create(_file.AbsolutePath))
                {
                    inputStream.CopyTo(outputStream);
                }
            }

            if (isCamera)
            {
                // Asks the media scanner to index the new photo so it shows up in the device
                // gallery.
                Android.Net.Uri contentUri = Android.Net.Uri.FromFile(_file);
                var mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
                mediaScanIntent.SetData(contentUri);
                Activity.SendBroadcast(mediaScanIntent);
            }

            Utilities.ShowSpinner();
            // Off the UI thread, the image is cropped and rotated into a new uniquely named file,
            // the saved user's token is set, and the upload is run. Blocking on Result happens on
            // this background thread only.
            Task.Run(() => {
                var croppedFile = new Java.IO.File(_dir, String.Format("myCroppedPhoto_{0}.jpg", Guid.NewGuid()));
                AndroidUtilities.CropAndRotateImage(_file, croppedFile);

                HotspotApi.Instance.SetToken(HotspotShared.Settings.SavedUser.token);
                var result = HotspotApi.Instance.DatingProfile_UploadImage(croppedFile.AbsolutePath);
                return result.Result.image_url;
            }).ContinueWith((t) => {
                // The shared context stays set even if this fragment was detached meanwhile.
                Utilities.SharedContext.RunOnUiThread(() => {
                    Utilities.HideSpinner();
                    // t.Result would rethrow on a faulted task, so the fault is checked first and
                    // only an error is shown.
                    if (t.IsFaulted) {
                        Utilities.ShowError("Something went wrong. Please try again soon.", "Error");
                        return;
                    }
                    // Serializing the URL gives a quoted, escaped JavaScript string literal that
                    // can be spliced into the call.
                    RunJs("_hotspotHandler.sendMessage(" + JsonConvert.SerializeObject(t.Result) + ");");
                });
            });
        }

        /// <summary>
        /// Uses a "Hotspot" folder under the public Pictures directory. Mkdirs also creates any
        /// missing parent folders.
        /// </summary>
        private void CreateDirectoryForPictures()
        {
            _dir = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory (Android.OS.Environment.DirectoryPictures), "Hotspot");
            if (!_dir.Exists())
            {
                _dir.Mkdirs();
            }
        }

        /// <summary>
        /// Returns true when at least one activity answers the image-capture intent under the
        /// default category.
        /// </summary>
        private bool IsThereAnAppToTakePictures()
        {
            var intent = new Intent(MediaStore.ActionImageCapture);
            var availableActivities = Activity.PackageManager.QueryIntentActivities(intent, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);

            return availableActivities != null && availableActivities.Count > 0;
        }

        /// <summary>
        /// A new uniquely named _file is made each time so captures don't overwrite each other. The
        /// chooser lists gallery apps and adds the camera intent as an extra initial choice, so
        /// both appear in one list.
        /// </summary>
        void ShowSelectPicture()
        {
            var takePictureIntent = new Intent(MediaStore.ActionImageCapture);
            _file = new Java.IO.File(_dir, String.Format("myPhoto_{0}.jpg", Guid.NewGuid()));
            takePictureIntent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(_file));

            var galleryIntent = new Intent(Intent.ActionGetContent);
            galleryIntent.SetType("image/*");
           
            var combinedIntent = Intent.CreateChooser(galleryIntent, "Take a photo or add saved image");
            combinedIntent.PutExtra(Intent.ExtraInitialIntents, new Android.OS.IParcelable [] { takePictureIntent });
            StartActivityForResult(combinedIntent, s_choosePictureRequest);
        }

        /// <summary>
        /// Setting any WebViewClient keeps link navigation inside the WebView instead of handing
        /// URLs to another app.
        /// </summary>
        private class BasicWebViewClient : WebViewClient
        {
            public BasicWebViewClient() {
            }
        }
    }

    /// <summary>
    /// Pages between the ticket fragment and a swipe-and-match web fragment under a custom tab
    /// header. The navigation bar, right button and tag are all taken from the ticket fragment.
    /// </summary>
    public class RedemptionWrapperFragment : PageFragmentBase
    {
        DealRedemptionFragment dealFragment;

        public RedemptionWrapperFragment(DealRedemptionFragment dealFragment) {
            this.dealFragment = dealFragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_redemption_wrapper, container, false);

            var viewPager = view.FindViewById<ViewPager>(Resource.Id.content_pager);

            // The child fragment manager is used because the pages are fragments nested inside
            // this one.
            var fm = ChildFragmentManager;
            var adapter = new RedemptionFragmentAdapter(fm, new List<RedemptionFragmentAdapter.CategoryInfo>() {
                new RedemptionFragmentAdapter.CategoryInfo() { 
                    Title = "TICKET", 
                    SelectedImage = Resource.Drawable.icon_ticket_orange, 
                    DeselectedImage = Resource.Drawable.icon_ticket_gray, 
                    Fragment = dealFragment
                },
                new RedemptionFragmentAdapter.CategoryInfo() { 
                    Title = "SWIPE & MATCH", 
                    SelectedImage = Resource.Drawable.icon_swipe_orange, 
                    DeselectedImage = Resource.Drawable.icon_swipe_gray, 
                    Fragment = new TinderProfileFragment(dealFragment.viewModel.EventId, this.Activity)
                }
            }, viewPager);
            // With only two pages, a limit of 10 keeps both alive, so the web page isn't reloaded
            // when switching tabs.
            viewPager.OffscreenPageLimit = 10;
            viewPager.Adapter = adapter;

            adapter.InitCategoryHeader(inflater, view.FindViewById<LinearLayout>(Resource.Id.category_holder));

            return view;
        }

        public override NavigationBarPresModel GetNavigationBarView()
        {
            return this.dealFragment.GetNavigationBarView();
        }

        public override void RightNavigationButtonClicked()
        {
            dealFragment.RightNavigationButtonClicked();
        }

        public override string GetTag()
        {
            return dealFragment.GetTag();
        }

        /// <summary>
        /// Returns the fragments built up front. FragmentPagerAdapter calls GetItem only when it
        /// doesn't already hold a fragment for that position.
        /// </summary>
        class RedemptionFragmentAdapter : Android.Support.V13.App.FragmentPagerAdapter
        {
            List<RedemptionFragmentAdapter.CategoryInfo> items;
            ViewPager pager;
            List<RelativeLayout> layouts = new List<RelativeLayout>();

            public RedemptionFragmentAdapter (FragmentManager fm, List<RedemptionFragmentAdapter.CategoryInfo> items, ViewPager pager) : base(fm) {
                this.pager = pager;
                this.items = items;
            }

            public override Fragment GetItem (int position)
            {
                return items[position].Fragment;
            }

            public override int Count {
                get {
                    return items.Count;
                }
            }

            /// <summary>
            /// Inflates one equal-weight header cell per item. A tap scrolls the pager to that page
            /// and refreshes the icons. In this code, icons are refreshed only here and on header
            /// taps.
            /// </summary>
            public void InitCategoryHeader (LayoutInflater inflater, LinearLayout layout) {
                for (var i = 0; i < items.Count; i++) {
                    var item = inflater.Inflate(Resource.Layout.fragment_redemption_wrapper_category_header, layout, false) as RelativeLayout;
                    var lp = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                    lp.Weight = 1f;
                    layout.AddView(item, lp);

                    var iCapture = i;
                    item.Click += (sender, e) => {
                        pager.SetCurrentItem(iCapture, true);
                        UpdateCategoryHeader();
                    };
                    this.layouts.Add(item);
                }

                UpdateCategoryHeader();       
            }

            public void UpdateCategoryHeader () {
                for (var i = 0; i < items.Count; i++) {
                    var item = this.layouts[i];
                    var txt = item.FindViewById<TextView>(Resource.Id.categoryTitle);
                    txt.Text = items[i].Title;
                    var img = item.FindViewById<ImageView>(Resource.Id.categoryImage);
                    // SetCurrentItem updates CurrentItem before the smooth scroll finishes. After
                    // tapping the second cell, CurrentItem is 1, so the first icon turns gray and
                    // the second orange.
                    img.SetImageResource(pager.CurrentItem == i ? items[i].SelectedImage : items[i].DeselectedImage);
                }
            }

            /// <summary>
            /// SelectedImage and DeselectedImage hold drawable resource ids.
            /// </summary>
            public class CategoryInfo {
                public CategoryInfo ()
                {
                }

                public string Title { get; set; }
                public int SelectedImage { get; set; }
                public int DeselectedImage { get; set; }
                public Fragment Fragment { get; set; }
            }
        }
    }

    /// <summary>
    /// Both touch methods return false, so drags are neither intercepted nor consumed and swiping
    /// never changes the page. SetCurrentItem still works.
    /// </summary>
    [Register("com/Hotspot/NonSwipeableViewPager")]
    public class NonSwipeableViewPager : ViewPager
    {
        public NonSwipeableViewPager(Context c) : base(c) { Initialize(); }
        public NonSwipeableViewPager(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { Initialize(); }

        void Initialize() {
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return false;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }
    }
}
