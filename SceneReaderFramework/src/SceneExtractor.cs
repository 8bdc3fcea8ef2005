/*
 * Decrypts the input file into a temporary file inside the output folder, then unpacks that file
 * into the same folder as a compressed tar archive and prints the outcome. Whether or not this
 * succeeds, it then deletes the temporary file and an XML file from the output folder, waiting for
 * each deletion to take effect.
 */
using Racelogic.Compression;
using Racelogic.Core;
using System.IO;

namespace SceneReaderFramework
{
    class SceneExtractor
    {
        public void SceneFileExtractor(string openFile, string outputFolder)
        {
            // A file already present under this name in the output folder is deleted in the
            // finally block.
            string tempFile = Path.Combine(outputFolder, "VBOXHD.TEMP");

            try
            {
                TripleDESEncryption decrypt = new TripleDESEncryption();
                decrypt.Decrypt(openFile, tempFile);
                Tar.Extract(tempFile, outputFolder, TarCompressionMode.Compressed);
                System.Console.WriteLine("File has been extracted");
            }
            catch (System.Exception ex)
            {
                // Failures are only printed, so the caller gets no error.
                System.Console.WriteLine(ex);
            }
            finally
            {
                DeleteFile(tempFile);
                DeleteFile(Path.Combine(outputFolder, "VBOXHD.XML"));
            }
        }

        private void DeleteFile(string fileToDelete)
        {
            try
            {
                var fileInfo = new FileInfo(fileToDelete);
                if (!fileInfo.Exists)
                {
                    return;
                }

                fileInfo.Delete();

                // Give up to 5 seconds for the OS to respond
                for (var i = 0; i < 50; ++i)
                {
                    fileInfo.Refresh();

                    if (!fileInfo.Exists)
                    {
                        return;
                    }

                    System.Threading.Thread.Sleep(100);
                }

                // Reached only if the file still exists after all 50 checks; the failure is
                // printed rather than thrown.
                System.Console.WriteLine("Warning: could not remove " + fileInfo.Name);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("Warning: could not remove " + fileToDelete + ": " + e.Message);
            }
        }
    }
}
