// Stand-in for the outside library's Racelogic.Core.MindTouch.MindTouchHelper (not served by any registry).
// Opens a page of the online help in the default browser.
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace Racelogic.Core.MindTouch
{
    public static class MindTouchHelper
    {
        private const string HelpSiteAddress = "https://support.product-maker.example/";

        /// <summary>
        /// Opens the help page named by the parameter, written "pageId" or "pageId,wikiId" (the wiki id
        /// names the same page in the older help and is not needed to find it). An empty page id does nothing.
        /// </summary>
        public static ICommand MindTouchLaunchCommand { get; } = new Win.RacelogicCommand(Launch);

        private static void Launch(object parameter)
        {
            string pageId = (parameter as string ?? string.Empty).Split(',')[0].Trim();
            if (pageId.Length == 0)
            {
                return;
            }

            Process.Start(new ProcessStartInfo(HelpSiteAddress + Uri.EscapeDataString(pageId)) { UseShellExecute = true });
        }
    }
}
