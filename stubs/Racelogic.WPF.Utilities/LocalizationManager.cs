// Stand-in for the outside library's Racelogic.WPF.Utilities.LocalizationManager (not served by any registry).
// The languages offered to the user and the one in use; choosing one makes it the program's UI culture.
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;

namespace Racelogic.WPF.Utilities
{
    public class LocalizationManager : INotifyPropertyChanged
    {
        private List<CultureInfo> availableCultures = new List<CultureInfo>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The cultures the user may choose from.</summary>
        public List<CultureInfo> AvailableCultures
        {
            get => availableCultures;
            set
            {
                availableCultures = value ?? new List<CultureInfo>();
                OnPropertyChanged(nameof(AvailableCultures));
                OnPropertyChanged(nameof(CurrentCulture));
            }
        }

        /// <summary>
        /// The culture in use: the available culture that matches the current UI culture (or its parent language),
        /// null when none does. Setting it makes it the UI culture of this thread and of threads started later.
        /// </summary>
        public CultureInfo CurrentCulture
        {
            get => Match(CultureInfo.CurrentUICulture);
            set
            {
                if (value == null || Equals(value, CultureInfo.CurrentUICulture))
                {
                    return;
                }

                CultureInfo.DefaultThreadCurrentUICulture = value;
                Thread.CurrentThread.CurrentUICulture = value;
                OnPropertyChanged(nameof(CurrentCulture));
            }
        }

        private CultureInfo Match(CultureInfo culture)
        {
            for (CultureInfo c = culture; c != null && !Equals(c, CultureInfo.InvariantCulture); c = c.Parent)
            {
                foreach (CultureInfo available in availableCultures)
                {
                    if (Equals(available, c))
                    {
                        return available;
                    }
                }
            }

            return null;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
