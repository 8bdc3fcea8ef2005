/*
 * Merges the data frames used by two collections of CAN signals into one list of distinct frames
 * for a multi-binding. The frames of the second bound value are collected first and those of the
 * first bound value after them. A frame is added only if no frame already in the list is equal to
 * it, so the first occurrence fixes its position. The converter works one way only.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Racelogic.DataSource.Can;
using ZenveTec.Settings;

namespace ZenveTec
{
    class KnownFramesConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value count other than two, or an input of the wrong type, leaves the binding
            // target unchanged.
            if (values.Length != 2)
            {
                return Binding.DoNothing;
            }
            if (values[0] is not ObservableCollection<CanSignal> userFrames)
            {
                return Binding.DoNothing;
            }
            if (values[1] is not IEnumerable<CanSignal> vbbFrames)
            {
                return Binding.DoNothing;
            }

            List<DataFrame> frames = new List<DataFrame>();
            DataFrame foundFrame = null;

            // For example, if three signals share one frame and a fourth uses another, the result
            // holds two frames in that order.
            foreach (CanSignal vbbSignal in vbbFrames)
            {
                foundFrame = null;
                // Each signal's frame is checked against every frame collected so far, so the cost
                // grows with signals times distinct frames.
                foreach (DataFrame dataFrame in frames)
                {
                    if (dataFrame.Equals(vbbSignal.Signal.DataFrame))
                    {
                        foundFrame = dataFrame;
                        break;
                    }
                }
                if (foundFrame == null)
                {
                    frames.Add(vbbSignal.Signal.DataFrame);
                    foundFrame = frames.Last();
                }
            }

            foreach (CanSignal userSignal in userFrames)
            {
                foundFrame = null;
                foreach (DataFrame dataFrame in frames)
                {
                    if (dataFrame.Equals(userSignal.Signal.DataFrame))
                    {
                        foundFrame = dataFrame;
                        break;
                    }
                }
                if (foundFrame == null)
                {
                    frames.Add(userSignal.Signal.DataFrame);
                    foundFrame = frames.Last();
                }
            }

            // A new collection is returned on every conversion, so the target sees a fresh
            // instance whenever either source changes.
            return new ObservableCollection<DataFrame>(frames);

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Frames cannot be mapped back to the two signal collections.
            throw new NotSupportedException();
        }
    }
}
