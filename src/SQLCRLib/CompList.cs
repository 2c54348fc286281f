/*
 * A plain data container implementing IComputerList. It holds a list of Computer entries plus
 * selected-server, selected-dump and managed-object path strings. The nested Computer class stores
 * the name, description, status, error text and two paths of one machine. coll_sess walks
 * ComputerList and counts these statuses to derive a session status. No member validates or copies
 * its values.
 */
using System.Collections.Generic;

namespace SQLCRLib
{
    public class CompList : sessioninterfaces.IComputerList
    {
        /// <summary>
        /// Starts as an empty list, so Count is 0 on a new instance. The setter accepts any value,
        /// including null.
        /// </summary>
        private List<sessioninterfaces.IComputer> _computerList = new List<sessioninterfaces.IComputer>();
        /// <summary>
        /// These strings start empty rather than null.
        /// </summary>
        private string _SelectServer = string.Empty;
        private string _PathManagedObject = string.Empty;
        private string _SelectDump = string.Empty;
        /// <summary>
        /// Default Constructor, initializes empty list
        /// </summary>
        public CompList()
        {

        }

        /// <summary>
        /// A mutable record for one computer. Its strings start null and its status starts at the
        /// enum's default value until set.
        /// </summary>
        public class Computer : sessioninterfaces.IComputer
        {
            private string _description;
            private string _Name;
            private string _ErrorText;
            private sessioninterfaces.SessionStatus _Status;
            private string _PathManagedObject;
            private string _PathDump;


            /// <summary>
            /// PathDump
            /// </summary>
            public string PathDump
            {
                get { return _PathDump; }
                set { _PathDump = value; }
            }

            /// <summary>
            /// PathManagedObject
            /// </summary>
            public string PathManagedObject
            {
                // This value is independent of the outer CompList.PathManagedObject; setting one
                // does not change the other.
                get { return _PathManagedObject; }
                set { _PathManagedObject = value; }
            }

            /// <summary>
            /// Name
            /// </summary>
            public string Name
            {
                get { return _Name; }
                set { _Name = value; }
            }

            /// <summary>
            /// Description
            /// </summary>
            public string Description
            {
                get { return _description; }
                set { _description = value; }
            }

            /// <summary>
            /// Status
            /// </summary>
            public sessioninterfaces.SessionStatus Status
            {
                get { return _Status; }
                set { _Status = value; }
            }

            /// <summary>
            /// ErrorText
            /// </summary>
            public string ErrorText
            {
                get { return _ErrorText; }
                set { _ErrorText = value; }
            }
        }

        /// <summary>
        /// SelectServer
        /// </summary>
        public string SelectServer
        {
            get { return _SelectServer; }
            set { _SelectServer = value; }
        }

        /// <summary>
        /// SelectDump
        /// </summary>
        public string SelectDump
        {
            get { return _SelectDump; }
            set { _SelectDump = value; }
        }

        /// <summary>
        /// PathManagedObject
        /// </summary>
        public string PathManagedObject
        {
            get { return _PathManagedObject; }
            set { _PathManagedObject = value; }
        }

        /// <summary>
        /// Computers
        /// </summary>
        public List<sessioninterfaces.IComputer> ComputerList
        {
            // Returns the live list, so a caller that adds to it changes this object.
            get { return _computerList; }
            set { _computerList = value; }
        }

    }
}
