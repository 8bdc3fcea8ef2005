// Stand-in for the outside library's Racelogic.DataSource.LatitudeMinutes, LongitudeMinutes and
// DistanceMetres (not served by any registry): a double that carries its unit in its type.

namespace Racelogic.DataSource
{
    /// <summary>A latitude in minutes of arc (degrees times 60), north positive.</summary>
    public readonly struct LatitudeMinutes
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
    }

    /// <summary>A longitude in minutes of arc (degrees times 60), east positive.</summary>
    public readonly struct LongitudeMinutes
    {
        private readonly double minutes;

        public LongitudeMinutes(double minutes)
        {
            this.minutes = minutes;
        }

        public static implicit operator LongitudeMinutes(double minutes) => new LongitudeMinutes(minutes);

        public static explicit operator double(LongitudeMinutes longitude) => longitude.minutes;
    }

    /// <summary>A distance in metres.</summary>
    public readonly struct DistanceMetres
    {
        private readonly double metres;

        public DistanceMetres(double metres)
        {
            this.metres = metres;
        }

        public static implicit operator DistanceMetres(double metres) => new DistanceMetres(metres);

        public static explicit operator double(DistanceMetres distance) => distance.metres;
    }
}
