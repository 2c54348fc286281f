namespace SQLCRLib.ServerSessions.Version1
{
    public partial class NewTypesToFirstOmit
    {
        /// <summary>
        /// Type and Property stay empty until set; XmlSerializer and the conversion from the
        /// Version0 type need this constructor.
        /// </summary>
        public NewTypesToFirstOmit()
        {
        }
    }
}
