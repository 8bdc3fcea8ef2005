/*
 * Keeps the catalogue of OBD-II signals a user can pick from and the observable list of chosen
 * signals. The constructor and Reset build the catalogue, and Reset notifies bindings through
 * BasePropertyChanged. Derived classes replace the whole chosen list in one call via
 * ReplaceSignals. Each catalogue entry carries a hex code, byte count, upper bound, offset,
 * formula text and unit conversion factors.
 */
using Racelogic.DataSource;
using Racelogic.Utilities.Win;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZenveTec.Settings
{
	public class ObdSettings : BasePropertyChanged
	{
		public ObdSettings()
		{
			// ReplaceSignals casts Signals to this concrete type, so it must stay a
			// RangeObservableCollection.
			Signals = new RangeObservableCollection<ObdSignal>();
			AvailableSignals = CreateAvailableSignals();
		}

		/// <summary>
		/// The value of the maximum number of OBD Signals that can be recorded.
		/// </summary>
		public int MaximumNumberOfObdSignals => 11;

		/// <summary>
		/// A generic list of available OBD channels that the user can choose from.
		/// </summary>
		public ReadOnlyCollection<ObdSignal> AvailableSignals { get; private set; }

		/// <summary>
		/// A generic list of OBD Signals that the user has chosen.
		/// </summary>
		public ObservableCollection<ObdSignal> Signals { get; private set; }

		/// <summary>
		/// Reset the collections of OBD Signals collections
		/// </summary>
		public virtual void Reset()
		{
			// Only the catalogue is rebuilt; the chosen Signals are left as they are.
			AvailableSignals = CreateAvailableSignals();
			RaisePropertyChanged(nameof(AvailableSignals));
		}

		/// <summary>
		/// Swaps the whole chosen list through ReplaceAll on the underlying collection.
		/// </summary>
		protected void ReplaceSignals(IEnumerable<ObdSignal> signals)
		{
			((RangeObservableCollection<ObdSignal>)Signals).ReplaceAll(signals);
		}

		private ReadOnlyCollection<ObdSignal> CreateAvailableSignals()
		{
			// Capacity is the eleven-signal limit, and exactly eleven entries are added below.
			List<ObdSignal> allValues = new(MaximumNumberOfObdSignals);
			// One buffer of (unit, factor) pairs is reused: each entry copies it with ToArray
			// before Clear empties it, so entries never share an array.
			List<Tuple<ObdUnitTypes, double>> convertOptions = new();
			// Note: Coefficients, Offsets, and Text have been taken from the Automotive SAE PID Database
			// found here https://en.wikipedia.org/wiki/OBD-II_PIDs#Service_01_-_Show_Current_Data
			convertOptions.Add(new Tuple<ObdUnitTypes, double>(ObdUnitTypes.Rotation, 1));
			// Two data bytes give a bound of 65535/4 = 16383.75, the formula's result for A=B=255.
			allValues.Add(new ObdSignal(ObdSignalDescription.EngineRpm, 1, convertOptions.ToArray(), 0xC, 2, 0xFFFF / 4D, 0, "((256*A)+B)/4"));

			convertOptions.Clear();
			convertOptions.Add(new Tuple<ObdUnitTypes, double>(ObdUnitTypes.Temperature, 1));
			// Temperatures use offset -40 (0x28): A=0 gives -40, and the bound 255-40 = 215 is the
			// result for A=255.
			allValues.Add(new ObdSignal(ObdSignalDescription.EngineTemp, 7, convertOptions.ToArray(), 0x05, 1, 0xFFu - 0x28u, -0x28, "A-40"));

			convertOptions.Clear();
			convertOptions.Add(new Tuple<ObdUnitTypes, double>(ObdUnitTypes.Percentage, 1));
			// Percentages cap at 100 (0x64), the result of (100/255)*255.
			allValues.Add(new ObdSignal(ObdSignalDescription.Acceleration, 2, convertOptions.ToArray(), 0x04, 1, 0x64, 0x0, "(100/255)*A"));

			convertOptions.Clear();
			convertOptions.Add(new Tuple<ObdUnitTypes, double>(ObdUnitTypes.Temperature, 1));
			allValues.Add(new ObdSignal(ObdSignalDescription.AmbientAirTemp, 7, convertOptions.ToArray(), 0x5C, 1, 0xFFu - 0x28u, -0x28, "A-40"));

			convertOptions.Clear();
			convertOptions.Add(new Tuple<ObdUnitTypes, double>(ObdUnitTypes.Pressure, 1));
			// Factors treat the raw value as kilopascals: bar via the psi-to-bar over psi-to-kPa
			// ratio, psi via 1/psi-to-kPa, kPa unchanged.
			convertOptions.Add(new Tuple<ObdUnitTypes, double>(ObdUnitTypes.PressureBar, PressureConstants.DefaultPsiToBar / PressureConstants.DefaultPsiToKiloPascal));
			convertOptions.Add(new Tuple<ObdUnitTypes, double>(ObdUnitTypes.PressurePsi, 1 / PressureConstants.DefaultPsiToKiloPascal));
			convertOptions.Add(new Tuple<ObdUnitTypes, double>(ObdUnitTypes.PressureKiloPascal, 1));
			// The bound 255*3 = 765 is the A*3 formula at A=255.
			allValues.Add(new ObdSignal(ObdSignalDescription.ManifoldPressure, 3, convertOptions.ToArray(), 0x0A, 1, 255 * 3, 0x0, "A*3"));

			convertOptions.Clear();
			convertOptions.Add(new Tuple<ObdUnitTypes, double>(ObdUnitTypes.Percentage, 1));
			allValues.Add(new ObdSignal(ObdSignalDescription.ThrottlePosition, 7, convertOptions.ToArray(), 0x2F, 1, 0x64, 0x0, "(100/255)*A"));

			convertOptions.Clear();
			convertOptions.Add(new Tuple<ObdUnitTypes, double>(ObdUnitTypes.Temperature, 1));
			allValues.Add(new ObdSignal(ObdSignalDescription.CoolantTemp, 7, convertOptions.ToArray(), 0x0F, 1, 0xFFu - 0x28u, -0x28, "A-40"));

			convertOptions.Clear();
			convertOptions.Add(new Tuple<ObdUnitTypes, double>(ObdUnitTypes.Pressure, 1));
			convertOptions.Add(new Tuple<ObdUnitTypes, double>(ObdUnitTypes.PressureBar, PressureConstants.DefaultPsiToBar / PressureConstants.DefaultPsiToKiloPascal));
			convertOptions.Add(new Tuple<ObdUnitTypes, double>(ObdUnitTypes.PressurePsi, 1 / PressureConstants.DefaultPsiToKiloPascal));
			convertOptions.Add(new Tuple<ObdUnitTypes, double>(ObdUnitTypes.PressureKiloPascal, 1));
			allValues.Add(new ObdSignal(ObdSignalDescription.FuelRailPressure, 3, convertOptions.ToArray(), 0x0B, 1, 0xFFu, 0x0, "A"));

			convertOptions.Clear();
			convertOptions.Add(new Tuple<ObdUnitTypes, double>(ObdUnitTypes.VolumeFlowRate, 1));
			// Two-byte flow: the bound is 65535/100 = 655.35.
			allValues.Add(new ObdSignal(ObdSignalDescription.MaximumAirFlowRate, 3, convertOptions.ToArray(), 0x10, 2, 0xFFFF / 100.0, 0, "((256*A)+B)/100"));

			convertOptions.Clear();
			convertOptions.Add(new Tuple<ObdUnitTypes, double>(ObdUnitTypes.Percentage, 1));
			allValues.Add(new ObdSignal(ObdSignalDescription.AbsoluteLoadValue, 1, convertOptions.ToArray(), 0x11, 1, 0x64, 0x0, "(100/255)*A"));

			convertOptions.Clear();
			convertOptions.Add(new Tuple<ObdUnitTypes, double>(ObdUnitTypes.Speed, 1));
			// Speed lists a miles-per-hour factor beside the base unit at factor 1.
			convertOptions.Add(new Tuple<ObdUnitTypes, double>(ObdUnitTypes.SpeedMilesPerHour, SpeedConstants.DefaultKilometresPerHourToMilesPerHour));
			allValues.Add(new ObdSignal(ObdSignalDescription.VehicleSpeed, 2, convertOptions.ToArray(), 0x0D, 1, 0xFF, 0x0, "A"));

			// Wrapped read-only so callers cannot edit the catalogue; Reset swaps in a new
			// instance instead.
			return new ReadOnlyCollection<ObdSignal>(allValues);
		}
	}

}
