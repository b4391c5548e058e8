/*
 * Builds a fixed list of nine question-and-answer entries once, in the constructor, and exposes it
 * through Items. GetNavigationBar supplies the header settings for the screen that shows them.
 * Nothing here loads data or changes the list after construction.
 */
using System.Collections.Generic;

namespace HotspotShared {
    public class FAQViewModel : ViewModelBase {
        public FAQViewModel() {
            // The order of the Add calls below is the order of the entries in Items.
            var items = new List<FAQItemModel>();
            items.Add(new FAQItemModel() {
                Q = "What is Hotspot?", 
                A = "An app to help you find great bars and buy drink specials through your phone."
            });
            items.Add(new FAQItemModel() {
                Q = "How does this work?", 
                A = "We buy drinks wholesale to save you money. When you go to one of our partner venues, you can use Hotspot to buy a discounted first drink and invite friends."
            });
            items.Add(new FAQItemModel() {
                Q = "How do I actually get my drink?", 
                A = "Tap “Check in and get voucher.” Show the voucher to your bartender or server when you first arrive. They’ll tap it twice to confirm the purchase, and give your drink. You won’t be charged by the venue."
            });
            items.Add(new FAQItemModel() {
                Q = "When do I get charged?", 
                A = "You are charged only after your server taps your voucher, and taps again to confirm the purchase."
            });
            items.Add(new FAQItemModel() {
                Q = "How many can I buy?", 
                A = "You can purchase one drink special per venue per night."
            });
            items.Add(new FAQItemModel() {
                Q = "How do I tip?", 
                A = "Either add tip to the rest of the bill, or use cash. Please do tip your server!"
            });
            items.Add(new FAQItemModel() {
                Q = "I have a free drink credit. Where can I use it?", 
                A = "Anywhere with a drink special $5 or less. The drink special will say “free” if you can use your credit at that venue."
            });
            items.Add(new FAQItemModel() {
                Q = "I accidently opened a voucher that I don’t want. Will I be charged?\"", 
                A = "No. You’re only charged when the server taps twice to confirm the purchase. If opened a voucher with a free credit but didn’t use it, the credit will be returned to you tomorrow."
            });
            items.Add(new FAQItemModel() {
                Q = "What about security?", 
                A = "Your raw payment information is never stored on our servers; it’s tokenized and encrypted by a Level 1 PCI DSS Compliant service provider to ensure complete security."
            });
            // Items is assigned only here, and its private setter stops other classes from
            // replacing the list. A caller that reads it still gets this same List instance and
            // can add or remove entries.
            Items = items;
        }

        public List<FAQItemModel> Items { get; private set;}

        public NavigationBarPresModel GetNavigationBar() {
            // The segment switcher is hidden and only a Cancel button is set on the left; no right
            // button is assigned.
            var nav = new NavigationBarPresModel() {
                IsSegmentSwitcherShowing = false,
                HeaderText = "FAQ",
                LeftButton = new NavigationButton() {ButtonType = NavigationButton.ButtonEnum.Cancel}
            };
            return nav;
        }
    }

    /// <summary>
    /// A data holder with two string properties and no logic. The FAQ constructor fills both
    /// through an object initializer for each entry.
    /// </summary>
    public class FAQItemModel {
        public FAQItemModel() {}

        public string Q { get;set; }

        public string A { get;set; }
    }
}
