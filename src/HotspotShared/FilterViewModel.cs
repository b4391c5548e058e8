/*
 * Keeps the filter in effect plus a working copy used while it is edited. StartEditingFilter
 * clones Filter into TempFilter, and edits go to TempFilter. EndEditingFilter either copies
 * TempFilter back and raises FilterChanged, or discards it; either way TempFilter is cleared.
 * FilterDescription turns the active flags into an uppercase label.
 */
using System;

using Xamarin;
using Xamarin.Geolocation;

namespace HotspotShared {
    public class FilterViewModel {
        public FilterViewModel() {
            // Every flag starts true, so a new instance shows all item types at all times.
            Filter = new FilterSpecification() {
                HotspotsEnabled = true,
                HappyHoursEnabled = true,
                NowEnabled = true,
                UpcomingEnabled = true
            };
        }

        public event EventHandler FilterChanged; 
        
        public string FilterDescription {
            get {
                var type = String.Empty;
                if(Filter.HotspotsEnabled && Filter.HappyHoursEnabled) {
                    type = "Hotspots & Happy Hours";
                }
                else if(Filter.HotspotsEnabled) {
                    type = "Hotspots";
                }
                else if(Filter.HappyHoursEnabled) {
                    type = "Happy Hours";
                }

                var time = String.Empty;
                // A time prefix appears only when some type is selected, and stays empty when both
                // time flags are on or both are off. Example: Hotspots on, Happy Hours off, Now on
                // and Upcoming off give "ACTIVE HOTSPOTS".
                if(!String.IsNullOrEmpty(type)) {
                    if(Filter.NowEnabled && Filter.UpcomingEnabled) {
                        //nothing
                    }
                    else if(Filter.NowEnabled) {
                        time = "Active ";
                    }
                    else if(Filter.UpcomingEnabled) {
                        time = "Upcoming ";
                    }
                }

                return (time + type).ToUpper();
            }
        }

        public void StartEditingFilter() {
            TempFilter = Filter.Clone();
        }

        /// <summary>
        /// StartEditingFilter must run first, because TempFilter is otherwise null and the Clone
        /// call would fail. When applying, FilterChanged is raised directly, so a handler must
        /// already be attached.
        /// </summary>
        public void EndEditingFilter(bool apply) {
            if(apply) {
                Filter = TempFilter.Clone();
                FilterChanged(this, null);
            }
            TempFilter = null;
        }

        public FilterSpecification TempFilter { get;private set; }

        public FilterSpecification Filter { get;private set; }

        public NavigationBarPresModel GetNavigationBar() {
            return new NavigationBarPresModel() {
                LeftButton = new NavigationButton() {ButtonType = NavigationButton.ButtonEnum.Cancel},
                RightButton = new NavigationButton() {ButtonType = NavigationButton.ButtonEnum.Apply},
                HeaderText = "Filter"
            };
        }

        public class FilterSpecification {
            public FilterSpecification() {
                
            }

            public bool HotspotsEnabled { get; set; }

            public bool HappyHoursEnabled { get; set; }

            public bool NowEnabled { get; set; }

            public bool UpcomingEnabled { get; set; }

            /// <summary>
            /// Copies all four flags into a new instance, so later changes to the copy never reach
            /// the original.
            /// </summary>
            public FilterSpecification Clone() {
                return new FilterSpecification() {
                    HotspotsEnabled = this.HotspotsEnabled,
                    HappyHoursEnabled = this.HappyHoursEnabled,
                    NowEnabled = this.NowEnabled,
                    UpcomingEnabled = this.UpcomingEnabled
                };
            }
        }
    }
}
