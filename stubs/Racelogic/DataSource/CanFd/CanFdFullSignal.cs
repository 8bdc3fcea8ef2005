// Stand-in for the outside library's Racelogic.DataSource.CanFd.CanFdFullSignal (not served by any registry).
// A full CAN signal that may be carried in a CAN FD frame (see DataFrame.IsFlexibleDataRate), with its
// identifier format.
namespace Racelogic.DataSource.CanFd
{
    public class CanFdFullSignal : CanFullSignal
    {
        public IdFormatType IdFormat { get; set; } = IdFormatType.Standard;

        /// <summary>True when part of the signal's definition is supplied encrypted (EncryptedData).</summary>
        public bool HasEncryptedDataSegment => EncryptedData != null && EncryptedData.Length > 0;

        public override void Copy(CanSignal source)
        {
            base.Copy(source);
            if (source is CanFdFullSignal fd)
            {
                IdFormat = fd.IdFormat;
            }
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj) && (obj is not CanFdFullSignal other || IdFormat == other.IdFormat);
        }

        public override int GetHashCode() => base.GetHashCode();
    }
}
