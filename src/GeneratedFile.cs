/*
 * Holds a display name, a list of filenames and a file type together; the constructor sets all
 * three and the properties only read them back.
 */
namespace Zennetia.Tdc
{
    public class GeneratedFile
    {
        public enum GeneratedFileType
        {
            Csv,
            GoogleEarth,
            Tdf,
            Tpf,
            Tsf,
            Aws,
            Idf,
            Gdf,
        }

        private readonly string displayName;
        private readonly string[] filenames;
        private GeneratedFileType fileType;

        public GeneratedFile(string displayName, string[] filenames, GeneratedFileType fileType)
        {
            this.displayName = displayName;
            // The array is stored as passed, not copied, so later changes to it by any holder show
            // through Filenames; null is not checked.
            this.filenames = filenames;
            this.fileType = fileType;
        }

        public string DisplayName
        {
            get { return displayName; }
        }

        public string[] Filenames
        {
            get { return filenames; }
        }

        public GeneratedFileType FileType
        {
            get { return fileType; }
        }
    }
}
