/*
 * Entry point that passes a source file path and an output folder from the command line to the
 * scene extractor.
 */
namespace SceneReaderFramework
{
    class Program
    {
        public static void Main(string[] args)
        {
            // With any other argument count the program exits without output.
            if (args != null && args.Length == 2)
            {
                string openFileName = args[0];
                string outputFolder = args[1];
                SceneExtractor extractFile = new SceneExtractor();
                extractFile.SceneFileExtractor(openFileName, outputFolder);
            }
        }
    }
}
