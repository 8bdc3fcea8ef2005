/*
 * A multi-value converter that builds the CAN channel count text, plus a set of message types that
 * carry CAN bus, signal and vehicle database data between components. Most messages have a private
 * constructor, a static Create and readonly fields, so their contents are fixed once built. A few
 * constructors reject null arguments, and the others store what they are given. An exception type
 * records a package version that has no handling.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
#nullable enable

namespace ZenveTec;

using Racelogic.CanGateway;
using Racelogic.DataSource.CanFd;
using Racelogic.FileRoutines.RacelogicDataFile.VbbFile;
using Racelogic.Utilities;
using System;
using System.Collections.Generic;
using System.Windows.Data;
using VBoxVideo.Shared.Messages;
using ZenveTec.Settings.Properties;

/// <summary>
/// Converter which determines how to format the CAN channel count output based on whether the limit is enabled and how many signals are configured.
/// </summary>
public class CanChannelCountConverter : IMultiValueConverter
{
    /// <inheritdoc/>
    public object Convert(object[] values, Type targetType, object? parameter, System.Globalization.CultureInfo? culture)
    {
        // Bound values must arrive in this order: signal count, total count, limit flag. If one is
        // missing or of another type, the result is an empty string, and values after the third
        // are ignored.
        if (values.Length >= 3 &&
            values[0] is int signalCount &&
            values[1] is int totalCount &&
            values[2] is bool isChannelLimitEnabled)
        {
            // For example, (5, 32, true) formats CanChannelCount with 5 and 32, while (5, 32,
            // false) formats CanChannelCountUnlimited with 5 only.
            return isChannelLimitEnabled ?
                string.Format(Hd2Resources.CanChannelCount, signalCount, totalCount) :
                string.Format(Hd2Resources.CanChannelCountUnlimited, signalCount);
        }
        else
        {
            return string.Empty;
        }
    }

    /// <inheritdoc/>
    public object[] ConvertBack(object value, Type[] targetTypes, object? parameter, System.Globalization.CultureInfo? culture)
    {
        // The conversion is one-way; binding back from the text is not supported.
        throw new NotSupportedException();
    }
}

/// <summary>
/// The signal travels as the message's Value.
/// </summary>
public sealed class CanDataBaseSignalMessage
    : ValueChangedMessage<CanDataBaseSignal>
{
    private CanDataBaseSignalMessage(CanDataBaseSignal value)
        : base(value)
    {
    }

    public static CanDataBaseSignalMessage Create(CanDataBaseSignal value)
    {
        return new CanDataBaseSignalMessage(value);
    }
}

public sealed class CanBusChangedMessage
{
    /// <summary>
    /// This is the CanSettings type in the Settings namespace, a different type from the
    /// CanSettings held by CheckCanBusBaudRateMessage.
    /// </summary>
    public readonly Settings.CanSettings CanBus;

    private CanBusChangedMessage(Settings.CanSettings canBus)
    {
        this.CanBus = canBus;
    }

    public static CanBusChangedMessage Create(Settings.CanSettings canBus)
    {
        return new CanBusChangedMessage(canBus);
    }
}

/// <summary>
/// Pairs a signal with whether it is now being logged.
/// </summary>
public sealed class CanSignalLogStateChangedMessage
{
    public readonly CanDataBaseSignal Signal;

    public readonly bool IsLogging;

    private CanSignalLogStateChangedMessage(CanDataBaseSignal signal, bool isLogging)
    {
        this.Signal = signal;
        this.IsLogging = isLogging;
    }

    public static CanSignalLogStateChangedMessage Create(CanDataBaseSignal signal, bool isLogging)
    {
        return new CanSignalLogStateChangedMessage(signal, isLogging);
    }
}

/// <summary>
/// Bundles a bus's settings, a baud rate, its signals and a vehicle database; the constructor
/// stores all four without null checks.
/// </summary>
public sealed class CheckCanBusBaudRateMessage
{
    public readonly CanSettings Settings;

    public readonly CanBaudRateType BaudRate;

    /// <summary>
    /// The sequence reference is stored as given, so a lazy sequence is evaluated again each time a
    /// reader enumerates it.
    /// </summary>
    public readonly IEnumerable<CanSignal> Signals;

    public readonly VehicleEcuDataBase VehicleDataBase;

    private CheckCanBusBaudRateMessage(CanSettings settings, CanBaudRateType baudRate, IEnumerable<CanSignal> signals, VehicleEcuDataBase vehicleDataBase)
    {
        this.Settings = settings;
        this.BaudRate = baudRate;
        this.Signals = signals;
        this.VehicleDataBase = vehicleDataBase;
    }

    public static CheckCanBusBaudRateMessage Create(CanSettings settings, CanBaudRateType baudRate, IEnumerable<CanSignal> signals, VehicleEcuDataBase vehicleDataBase)
    {
        return new CheckCanBusBaudRateMessage(settings, baudRate, signals, vehicleDataBase);
    }
}

public sealed class FixCanSignalMessage
{
    public readonly CanDataBaseSignal OriginalSignal;

    /// <summary>
    /// Only OriginalSignal is required; a null FixedSignal is accepted and stored as-is.
    /// </summary>
    public readonly CanDataBaseSignal? FixedSignal;

    private FixCanSignalMessage(CanDataBaseSignal originalSignal, CanDataBaseSignal? fixedSignal)
    {
        this.OriginalSignal = originalSignal ?? throw new ArgumentNullException(nameof(originalSignal));
        this.FixedSignal = fixedSignal;
    }

    public static FixCanSignalMessage Create(CanDataBaseSignal originalSignal, CanDataBaseSignal? fixedSignal)
    {
        return new FixCanSignalMessage(originalSignal, fixedSignal);
    }
}

public sealed class UpdateCanBusTextMessage
{
    public readonly string BusName;

    public readonly string PropertyName;

    public readonly string Value;

    private UpdateCanBusTextMessage(string busName, string propertyName, string value)
    {
        // Each of the three strings is rejected when null, but empty strings are accepted.
        this.BusName = busName ?? throw new ArgumentNullException(nameof(busName));
        this.PropertyName = propertyName ?? throw new ArgumentNullException(nameof(propertyName));
        this.Value = value ?? throw new ArgumentNullException(nameof(value));
    }

    public static UpdateCanBusTextMessage Create(string busName, string propertyName, string value)
    {
        return new UpdateCanBusTextMessage(busName, propertyName, value);
    }
}

/// <summary>
/// An exception that occurs when the DBC location is set for an unknown package version.
/// </summary>
public class UnhandledPackageVersionException : Exception
{
    /// <summary>
    /// Initializes a new instance of the exception for the given package version.
    /// </summary>
    public UnhandledPackageVersionException(Racelogic.CanPackage.PackageVersion version)
        : base($"SetVehicleDatabaseLocation() - unhandled package version: {version}. " +
               "Add a case for this version to SetVehicleDatabaseLocation().")
    {
        // The message names the version, and the Version property also exposes it so a catcher can
        // read it without parsing the text.
        this.Version = version;
    }

    /// <summary>
    /// The version of the unhandled package.
    /// </summary>
    public Racelogic.CanPackage.PackageVersion Version { get; }
}
