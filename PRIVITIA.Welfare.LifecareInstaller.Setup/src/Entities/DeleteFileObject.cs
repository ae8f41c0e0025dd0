/*
 * Describes a file to delete by name, folder and country, and gives it out or takes it in as one
 * semicolon-separated line.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Entities
{
    public class DeleteFileObject
    {
        private string _line;

        public string Name { get; set; }
        public string Folder { get; set; }
        public string Country { get; set; }
        public string Error { get; set; }
        public string Line
        {
            get
            {
                // The line is built on first read and then cached, so later changes to Name,
                // Folder or Country don't alter it. For example, Name "a", Folder "b" and a null
                // Country give "a;b;".
                if (_line == null)
                {
                    _line = string.Format("{0};{1};{2}", Name, Folder, Country);
                }
                return _line;
            }
            set { _line = value; }
        }
    }
}
