/*
 * Drives a multi-step sign-up form through a State value. StartWithNewUser, StartWithExistingUser
 * and StartWithFacebook pick the starting state. GetView builds the fields and header for the
 * current state. NextButtonClicked validates the four field values, calls the API off the calling
 * thread, and moves to CodeVerification when the call succeeds. Verifying the code there raises
 * VerificationFinished. StateChanged fires only on a real change of state, and the view is
 * expected to call GetView again at that point. The Facebook path depends on StartWithFacebook
 * having stored the user info before Next is pressed.
 */
using System;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;

namespace HotspotShared
{
    public class SignUpViewModel
    {

        /// <summary>
        /// Data save from facebook login, which has templated data, such as email and name
        /// If Facebook user, we have to ask for this information
        /// </summary>
        private FacebookUserInfoResponse fbUserInfo;

        /// <summary>
        /// Current state of the view
        /// Toggling this will trigger an event to refresh the model
        /// </summary>
        private State state;

        /// <summary>
        /// Splits on single spaces: the last piece is the last name, and the rest, rejoined with
        /// spaces, is the first name. "Ann Marie Smith" gives "Ann Marie" and "Smith", "Cher" gives
        /// "Cher" and an empty last name, and "Ann " gives "Ann" and an empty last name.
        /// </summary>
        private void SplitNames(string name, out string fn, out string ln)
        {
            string firstName;
            string lastName;

            // split the name by spaces
            var names = name.Split(' ');

            // we have a one word name, its the first name
            if(names.Length == 1)
            {
                firstName = name;
                lastName = string.Empty;
            }
            else
            {
                // first name the first component together
                firstName = string.Join(" ", names.Take(names.Count() - 1));
                lastName = names.Last();
            }

            fn = firstName;
            ln = lastName;
        }

        /// <summary>
        /// The inputs are the four lines from GetView in order, and their meaning depends on the
        /// state. NewUser uses all four (name, email, phone, promo). ExistingUser and
        /// CodeVerification use only input2. The Facebook state uses input2 for the phone and
        /// input4 for the promo. A failed validation shows an error and returns before any call.
        /// </summary>
        public void NextButtonClicked(string input1, string input2, string input3, string input4)
        {


            switch (CurrentState)
            {
                case State.NewUser:
                    {
                        // all fields including phone number and name are required
                        string firstName, lastName;

                        string name = input1;
                        // Only an empty string fails; a name of spaces passes and is split as is.
                        if (name.Length < 1)
                        {
                            Utilities.ShowError("Name is required", "Error");
                            return;
                        }
                        SplitNames(name, out firstName, out lastName);

                        string email = input2.Trim();
                        // Email is optional: an empty value, after trimming, skips validation and
                        // is sent empty.
                        if (email.Length > 0 && !new EmailValidator().IsValidEmail(email))
                        {
                            Utilities.ShowError("Email address is invalid", "Error");
                            return;
                        }


                        // The helper's null or empty result is the only sign of an invalid number;
                        // the normalized value, not the raw input, is sent.
                        var phoneNumber = Utilities.NormalizeAndValidatePhoneNumber(input3);
                        if (string.IsNullOrEmpty (phoneNumber))
                        {
                            Utilities.ShowError("Phone number is invalid", "Error");
                            return;
                        }

                        var promoCode = input4;

                        Utilities.ShowSpinner("Creating Account");
                        Task.Run (() => {
                            // The two trailing empty strings take the place of the Facebook id and
                            // token that the Facebook path supplies.
                            return HotspotApi.Instance.Login_CreateAccount(firstName, lastName, email, phoneNumber, promoCode, string.Empty, string.Empty);
                        }).ContinueWith ((t) => {
                            Utilities.HideSpinner();
                            // The state moves to code verification only when the call succeeded.
                            if(CheckAndShowErrorForTask(t)){
                                Utilities.ShowToast("Activation code send via SMS", 2000);
                                this.CurrentState = State.CodeVerification;
                            }
                        }, TaskScheduler.FromCurrentSynchronizationContext());
                    }
                    break;

                case State.ExistingUser:
                    {
                        // only phone number is required
                        var phoneNumber = Utilities.NormalizeAndValidatePhoneNumber(input2);
                        if (string.IsNullOrEmpty(phoneNumber))
                        {
                            Utilities.ShowError("Invalid Phone Number", "Error");
                            return;
                        }

                        // An existing user only asks for a new activation code by phone number; no
                        // account data is sent.
                        Utilities.ShowSpinner("Retrieving Account");
                        Task.Run (() => {
                            return HotspotApi.Instance.Login_GetActivationCode(phoneNumber);
                        }).ContinueWith ((t) => {
                            Utilities.HideSpinner();
                            if(CheckAndShowErrorForTask(t)){
                                Utilities.ShowToast("Activation code send via SMS", 2000);
                                this.CurrentState = State.CodeVerification;
                            }
                        }, TaskScheduler.FromCurrentSynchronizationContext());
                    }
                    break;

                case State.FacebookUser_WithPromo :
                    {
                        // 2 : facebook user with promo, phone
                        // We have all the data from facebook.
                        // Facebook user just has to enter a phone number
                        var phoneNumber = Utilities.NormalizeAndValidatePhoneNumber(input2);
                        if (string.IsNullOrEmpty(phoneNumber))
                        {
                            Utilities.ShowError("Invalid Phone Number", "Error");
                            return;
                        }

                        string firstName, lastName;
                        // Uses fbUserInfo, which StartWithFacebook fills asynchronously. It stays
                        // null if that call failed.
                        if (fbUserInfo == null)
                        {
                            Utilities.ShowError("Unknown error occured.", "Error");
                            return;
                        }
                        SplitNames(fbUserInfo.name, out firstName, out lastName);
                        // A missing Facebook email is sent as null rather than an empty string.
                        var email = string.IsNullOrEmpty(fbUserInfo.email) ? null : fbUserInfo.email.Trim();

                        // Promo code can be left
                        var promoCode = input4;

                        Utilities.ShowSpinner("Creating Account");
                        Task.Run (() => {
                            // Uses the token that StartWithFacebook stored on FacebookHelper
                            // before fetching the user info.
                            return HotspotApi.Instance.Login_CreateAccount(firstName, lastName, email, phoneNumber, promoCode, fbUserInfo.id, FacebookHelper.Instance.AccessToken);
                        }).ContinueWith ((t) => {
                            Utilities.HideSpinner();
                            
                            if(CheckAndShowErrorForTask(t)){
                                Utilities.ShowToast("Activation code send via SMS", 2000);
                                this.CurrentState = State.CodeVerification;
                            }
                        }, TaskScheduler.FromCurrentSynchronizationContext());
                    }
                    break;

                case State.CodeVerification:
                    {
                        var activationCode = input2;
                        // The code must be exactly four characters; its content is not checked
                        // here.
                        if(string.IsNullOrEmpty(activationCode) || activationCode.Length != 4)
                        {
                            Utilities.ShowError("Invalid Activation Code", "Error");
                            return;
                        }

                        Utilities.ShowSpinner("Activating Code");
                        Task.Run (() => {
                            return HotspotApi.Instance.Login_SetActivationCode(activationCode);
                        }).ContinueWith ((t) => {
                            Utilities.HideSpinner();
                            if(CheckAndShowErrorForTask(t)){
                                // This is the only place VerificationFinished is raised, with null
                                // event args.
                                VerificationFinished.Invoke(this, null);
                            }
                        }, TaskScheduler.FromCurrentSynchronizationContext());
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns true when the task did not fault and the response reports Success. Otherwise it
        /// shows an error and returns false. The message is the response's ErrorMessage when there
        /// is one, else a generic text.
        /// </summary>
        static bool CheckAndShowErrorForTask<T>(Task<ApiResponse<T>> t) where T : new()
        {
            var success = true;
            if(t.IsFaulted || !t.Result.Success){
                success = false;
                string errorMessage = "Unknown error occured.";

                if(!t.IsFaulted && t.Result != null && t.Result.ErrorMessage != null){
                    errorMessage = t.Result.ErrorMessage;
                }

                Utilities.ShowError(errorMessage, "Error");
            }
            return success;
        }


        #region Internal

        /// <summary>
        /// Start this instance. Gets called when facebook login button is clicked
        /// </summary>
        public void StartWithFacebook(string facebookAccessToken)
        {
            // The state is set before the fetch, so the view already shows the phone and promo
            // fields while the user info loads.
            CurrentState = State.FacebookUser_WithPromo;
            // According to the task documentation, this function, Task.Run, is asynchronous

            Utilities.ShowSpinner();
            Task.Run (() => {
                // The token is stored on the shared FacebookHelper instance, where the later
                // account creation reads it.
                FacebookHelper.Instance.AccessToken = facebookAccessToken;
                return FacebookHelper.Instance.GetFacebookInfo();
            }).ContinueWith ((t) => {
                Utilities.HideSpinner();
                if (t.IsFaulted) {
                    Utilities.ShowError("Unknown error occured.", "Error");
                    return;
                }

                // result of the GetFacebookInfo function ^^^^^^^^^^^^^^
                fbUserInfo = t.Result;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
            
        /// <summary>
        /// Start this instance. Gets called when the user clicks the new user button
        /// </summary>
        public void StartWithNewUser()
        {
            // state starts at NewUser, the enum's zero value, so on a new instance this call does
            // not fire StateChanged.
            CurrentState = State.NewUser;
        }

        /// <summary>
        /// Start this instance. Gets called when the user clicks the existing user button
        /// </summary>
        public void StartWithExistingUser()
        {
            CurrentState = State.ExistingUser;
        }

        public State CurrentState
        {
            get
            {
                return state;
            }
            set
            {
                // if changing states, then fire the event
                // which causes the view to reinitialize
                bool changingState = state != value;

                // set the new state
                state = value; 
                if(changingState && StateChanged != null)
                {
                    StateChanged(this, state);
                }
            }
        }

        /// <summary>
        /// NewUser is 0 and is also the default value of the state field.
        /// </summary>
        public enum State
        {
            NewUser = 0,
            ExistingUser = 1,
            FacebookUser_WithPromo = 2,
            CodeVerification = 3,
        }

        /// <summary>
        /// Each state fills the four lines that NextButtonClicked reads, and unused lines get a
        /// hidden LineEditView. The header gets bold or plain ranges built from the position of the
        /// "!".
        /// </summary>
        public SignUpPresModel GetView()
        {
            var doc = new SignUpPresModel();

            // This one hidden instance is shared by every unused line of the returned model.
            var empty = new LineEditView() { IsVisible = false };

            // Used in attributed string calculation
            int index;

            switch (CurrentState)
            {
                case State.NewUser:
                    doc.LineOne = new LineEditView() { TextHint = "John Doe", Label = "NAME: ", InputType = LineEditView.TextType.NoAutoComplete };
                    doc.LineTwo = new LineEditView() { TextHint = "john@gmail.com", Label = "EMAIL: ", InputType = LineEditView.TextType.Email };
                    doc.LineThree = new LineEditView() { TextHint = "(555) 123-4567", Label = "PHONE: ", InputType = LineEditView.TextType.Phone };
                    doc.LineFour = new LineEditView() { TextHint = "(optional)", Label = "PROMO: ", InputType = LineEditView.TextType.NoAutoComplete };
                    doc.ButtonText = "Register";
                    var text = "WELCOME TO HOTSPOT";
                    doc.HeaderText = new AttributedText(text);
                    doc.HeaderText.Attributes.Add(
                        new TextAttribute() { 
                            IsBold = true,
                            StartIndex = 0,
                            EndIndex = text.Length
                        }
                    );

                    break;

                case State.ExistingUser:
                    doc.LineOne = empty;
                    doc.LineTwo = new LineEditView() { TextHint = "(555) 123-4567", Label = "PHONE: ", InputType = LineEditView.TextType.Phone };
                    doc.LineThree = empty;
                    doc.LineFour = empty;
                    doc.ButtonText = "Sign In";
                    text = "Almost There! What's your number.";
                    doc.HeaderText = new AttributedText(text);
                    // For "Almost There! What's your number." the "!" is at 12, so index is 13.
                    // Characters 0–13 are bold, and the plain range runs from 14 to 33, leaving
                    // the space at 13 in neither.
                    index = text.IndexOf("!") + 1;
                    doc.HeaderText.Attributes.AddRange(
                        new []{
                            new TextAttribute() { StartIndex = 0, EndIndex = index, IsBold = true, TextColor = Constants.Black},
                            new TextAttribute() { StartIndex = index + 1, EndIndex = text.Length, IsBold = false, TextColor = Constants.Black}
                        }
                    );
                    break;

                case State.FacebookUser_WithPromo:
                    doc.LineOne = empty;
                    doc.LineTwo = new LineEditView() { TextHint = "(555) 123-4567", Label = "PHONE: ", InputType = LineEditView.TextType.Phone };
                    doc.LineThree = empty;
                    doc.LineFour = new LineEditView() { TextHint = "(optional)", Label = "PROMO: ", InputType = LineEditView.TextType.NoAutoComplete };
                    doc.ButtonText = "Next";
                    text = "Almost there! Enter your phone number.";
                    doc.HeaderText = new AttributedText(text);
                    index = text.IndexOf("!") + 1;
                    doc.HeaderText.Attributes.AddRange(
                        new []{
                            new TextAttribute() { StartIndex = 0, EndIndex = index, IsBold = true, TextColor = Constants.Black},
                            new TextAttribute() { StartIndex = index + 1, EndIndex = text.Length, IsBold = false, TextColor = Constants.Black}
                        }
                    );
                    break;

                case State.CodeVerification:
                    doc.LineOne = empty;
                    // The code field reuses the phone input type, and the hint is empty.
                    doc.LineTwo = new LineEditView() { TextHint = string.Empty, Label = "CODE: ", InputType = LineEditView.TextType.Phone };
                    doc.LineThree = empty;
                    doc.LineFour = empty;
                    doc.ButtonText = "Activate";
                    text = "Let's get started! Enter your activation code.";
                    doc.HeaderText = new AttributedText(text);
                    index = text.IndexOf("!") + 1;
                    doc.HeaderText.Attributes.AddRange(
                        new []{
                            new TextAttribute() { StartIndex = 0, EndIndex = index, IsBold = true, TextColor = Constants.Black},
                            new TextAttribute() { StartIndex = index + 1, EndIndex = text.Length, IsBold = false, TextColor = Constants.Black}
                        }
                    );
                    break;
            }

            return doc;
        }
        #endregion

        /// <summary>
        /// Occurs when state changed.
        /// </summary>
        public event EventHandler<State> StateChanged;

        /// <summary>
        /// Occurs when the activation code has been verified.
        /// </summary>
        public event EventHandler VerificationFinished;
    }

}
