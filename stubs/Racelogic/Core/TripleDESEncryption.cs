// Stand-in for the outside library's Racelogic.Core.TripleDESEncryption (not served by any registry).
// Real TripleDES in CBC mode; each unit type has a key and IV of this stand-in's own, so files it
// writes are read back only by itself.
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Racelogic.Core
{
    public class TripleDESEncryption
    {
        public enum UnitType
        {
            HD1,
            HD2,
            Pro,
            Race,
        }

        public void Encrypt(string inputFile, string outputFile, UnitType unitType = UnitType.HD2)
        {
            using FileStream input = File.OpenRead(inputFile);
            Encrypt(input, outputFile, unitType);
        }

        public void Encrypt(Stream input, string outputFile, UnitType unitType = UnitType.HD2)
        {
            input.Position = 0;
            using TripleDES des = Create(unitType);
            using FileStream output = File.Create(outputFile);
            using CryptoStream crypto = new CryptoStream(output, des.CreateEncryptor(), CryptoStreamMode.Write);
            input.CopyTo(crypto);
        }

        public void Decrypt(string inputFile, string outputFile, UnitType unitType = UnitType.HD2)
        {
            using FileStream output = File.Create(outputFile);
            Decrypt(inputFile, output, unitType);
        }

        public void Decrypt(string inputFile, Stream output, UnitType unitType)
        {
            using TripleDES des = Create(unitType);
            using FileStream input = File.OpenRead(inputFile);
            using CryptoStream crypto = new CryptoStream(input, des.CreateDecryptor(), CryptoStreamMode.Read);
            crypto.CopyTo(output);
        }

        private static TripleDES Create(UnitType unitType)
        {
            byte[] hash = SHA256.HashData(Encoding.ASCII.GetBytes("stand-in key " + unitType));
            TripleDES des = TripleDES.Create();
            des.Key = hash[..24];
            des.IV = hash[24..];
            return des;
        }
    }
}
