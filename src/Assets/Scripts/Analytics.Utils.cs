namespace Analytics {
    using System;

    public static class Utils {
        // Days since first launch before ads can be shown
        private static int DAYS = 60;

        // Can show ads ?
        public static bool CanWatchAds() {
            // Made purchase before
            if (Tracking.Contains("made_purchase") && Tracking.Bool("made_purchase", "value")) {
                return false;
            }

            //Days played before
            if ((DateTime.Now - Tracking.DataTime("first_launch_date", "date")).Days < DAYS) {
                // If first_launch_date was never recorded, DataTime returns default(DateTime), so
                // the difference is large and this check passes.
                return false;
            }

            return true;
        }
    }

}
