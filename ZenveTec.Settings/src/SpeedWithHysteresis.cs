/*
 * Holds a speed threshold in km/h together with a hysteresis band. The constructor sets the fields
 * directly and raises no events. Initialise goes through the setters, so each value that differs
 * raises OnHasChanged with the old value, then PropertyChanged. No HasChanged flag is kept; change
 * tracking relies on the event alone.
 */
using System;
using System.Runtime.CompilerServices;
using Racelogic.Core;
using Racelogic.Utilities.Win;

namespace ZenveTec.Settings
{
    public class SpeedWithHysteresis : BasePropertyChanged
    {
        private double hysteresis;

        private double valueKph;

        public SpeedWithHysteresis(double valueKph, double hysteresis)
        {
            this.hysteresis = hysteresis;
            this.valueKph = valueKph;
        }

        public double Hysteresis
        {
            get => hysteresis;

            set => SetProperty(ref hysteresis, value);
        }

        public double ValueKph
        {
            get => valueKph;

            set => SetProperty(ref valueKph, value);
        }

        public void Initialise(double valueKph, double hysteresis)
        {
            // ValueKph is applied before Hysteresis, so handlers for the first event still see the
            // old hysteresis.
            ValueKph = valueKph;
            Hysteresis = hysteresis;
        }

        private void SetProperty<T>(ref T property, T value, [CallerMemberName]string propertyName = null)
        {
            // Setting an equal value raises nothing.
            if (!value.Equals(property))
            {
                OnHasChanged?.Invoke(this, new HasChangedEventArgs(propertyName, property.ToString()));
                property = value;
                RaisePropertyChanged(propertyName);
            }
        }

        public Guid HasChangedIdentifier => Guid.Parse("{2379C6FA-FA83-4B85-BABA-94D892F4F88D}");

        public event EventHandler<HasChangedEventArgs> OnHasChanged;
    }
}
