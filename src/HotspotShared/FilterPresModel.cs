/*
 * Describes a filter banner with an optional button and a linked "what's this" explanation, and
 * supplies the fixed explanation used for event reservations.
 */
using System;

namespace HotspotShared
{
    public class FilterPresModel
    {
        public FilterPresModel()
        {
            
        }

        public string Description { get; set; }
        public string ButtonText { get; set; }
        /// <summary>
        /// Derived, not stored: the button shows only when ButtonText is non-null and non-empty, so
        /// clearing the text hides it.
        /// </summary>
        public bool IsButtonVisible {
            get {
                return !String.IsNullOrEmpty(this.ButtonText);
            }
        }

        public WhatsThisPresModel WhatsThis { get; set; }
    }

    public class WhatsThisPresModel {
        public WhatsThisPresModel() {
        }

        public string Title { get; set; }

        public string Body { get; set; }

        public string ButtonText { get; set; }

        /// <summary>
        /// Builds a new instance on each call, so a caller may change it without affecting anyone
        /// else.
        /// </summary>
        public static WhatsThisPresModel GetEventModel() {
            return new WhatsThisPresModel {
                Title = "RESERVE YOUR TICKET",
                Body = "To manage demand, we charge a non-refundable $1 deposit for reservations. Tap 'RESERVE' to get your ticket and reserve your spot. You won't be charged until you use it at the door.",
                ButtonText = "GOT IT"
            };
        }
    }
}
