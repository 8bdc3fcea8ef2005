// Stand-in for the outside library's Racelogic.DataSource.LatitudeMinutes, LongitudeMinutes and
// DistanceMetres (not served by any registry): a double that carries its unit in its type.
using System;
using System.Globalization;

namespace Racelogic.DataSource
{
    /// <summary>A latitude in minutes of arc (degrees times 60), north positive.</summary>
    public readonly struct LatitudeMinutes : IEquatable<LatitudeMinutes>, IComparable<LatitudeMinutes>
    {
        private readonly double minutes;

        public LatitudeMinutes(double minutes)
        {
            this.minutes = minutes;
        }

        public static implicit operator LatitudeMinutes(double minutes) => new LatitudeMinutes(minutes);

        public static explicit operator double(LatitudeMinutes latitude) => latitude.minutes;

        public static LatitudeMinutes operator -(LatitudeMinutes latitude) => new LatitudeMinutes(-latitude.minutes);

        public static LatitudeMinutes operator *(LatitudeMinutes latitude, double factor) => new LatitudeMinutes(latitude.minutes * factor);

        public static bool operator ==(LatitudeMinutes a, LatitudeMinutes b) => a.Equals(b);

        public static bool operator !=(LatitudeMinutes a, LatitudeMinutes b) => !a.Equals(b);

        public bool Equals(LatitudeMinutes other) => minutes.Equals(other.minutes);

        public override bool Equals(object obj) => obj is LatitudeMinutes other && Equals(other);

        public override int GetHashCode() => minutes.GetHashCode();

        public int CompareTo(LatitudeMinutes other) => minutes.CompareTo(other.minutes);

        public override string ToString() => minutes.ToString(CultureInfo.CurrentCulture);
    }

    /// <summary>A longitude in minutes of arc (degrees times 60), east positive.</summary>
    public readonly struct LongitudeMinutes : IEquatable<LongitudeMinutes>, IComparable<LongitudeMinutes>
    {
        private readonly double minutes;

        public LongitudeMinutes(double minutes)
        {
            this.minutes = minutes;
        }

        public static implicit operator LongitudeMinutes(double minutes) => new LongitudeMinutes(minutes);

        public static explicit operator double(LongitudeMinutes longitude) => longitude.minutes;

        public static bool operator ==(LongitudeMinutes a, LongitudeMinutes b) => a.Equals(b);

        public static bool operator !=(LongitudeMinutes a, LongitudeMinutes b) => !a.Equals(b);

        public bool Equals(LongitudeMinutes other) => minutes.Equals(other.minutes);

        public override bool Equals(object obj) => obj is LongitudeMinutes other && Equals(other);

        public override int GetHashCode() => minutes.GetHashCode();

        public int CompareTo(LongitudeMinutes other) => minutes.CompareTo(other.minutes);

        public override string ToString() => minutes.ToString(CultureInfo.CurrentCulture);
    }

    /// <summary>A distance in metres.</summary>
    public readonly struct DistanceMetres : IEquatable<DistanceMetres>, IComparable<DistanceMetres>
    {
        private readonly double metres;

        public DistanceMetres(double metres)
        {
            this.metres = metres;
        }

        public static implicit operator DistanceMetres(double metres) => new DistanceMetres(metres);

        public static explicit operator double(DistanceMetres distance) => distance.metres;

        public static bool operator ==(DistanceMetres a, DistanceMetres b) => a.Equals(b);

        public static bool operator !=(DistanceMetres a, DistanceMetres b) => !a.Equals(b);

        public bool Equals(DistanceMetres other) => metres.Equals(other.metres);

        public override bool Equals(object obj) => obj is DistanceMetres other && Equals(other);

        public override int GetHashCode() => metres.GetHashCode();

        public int CompareTo(DistanceMetres other) => metres.CompareTo(other.metres);

        public override string ToString() => metres.ToString(CultureInfo.CurrentCulture);
    }
}
