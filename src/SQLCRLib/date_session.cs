/*
 * Groups, for one date, each server's dump path and error text, and turns them into a computer
 * list whose entries carry a session status. The status is derived from the dump path and the
 * error text and, for paths not ending in ".err", from whether the dump file exists and whether it
 * is empty.
 */
using System;
using System.Collections.Generic;
using sessioninterfaces;
using System.IO;

namespace SQLCRLib
{
    public class date_session
    {
        public  date_session() { }

        public class dump_server
        {
            public string server = string.Empty;
            public string pathDump = string.Empty;
            public string errorText = string.Empty;
        }
        private DateTime _date; 
        public DateTime Date
        {
            get { return _date; }
            set { _date = value; }
        }
        public List<dump_server> my_servers = new List<dump_server>();

        public CompList GetCompList(string pathManagedObject)
        {
            CompList ds = new CompList();
            for (int i = 0; i < my_servers.Count; i++)
            {
                IComputer comp = new CompList.Computer();
                comp.Name = my_servers[i].server;
                comp.Description = Resources2.GetMessage02();
                comp.ErrorText = my_servers[i].errorText;

                comp.PathDump = my_servers[i].pathDump;
                //if status don't defined
                if (comp.Status == default(SessionStatus))
                {
                    // Decision table: path ending ".err" gives ErrorConnecting; missing file gives
                    // ErrorOpening; existing file with no error text gives Trace; non-empty file
                    // with error text gives OfflineTrace; empty file with error text gives
                    // ErrorOpening, e.g. a 0-byte dump with error "timeout".
                    if (!comp.PathDump.EndsWith(".err"))
                    {
                        //check file
                        FileInfo mad = new FileInfo(comp.PathDump);
                        if (!mad.Exists)
                        {
                            //does not exists
                            comp.Status = SessionStatus.ErrorOpening;
                            ds.ComputerList.Add(comp);
                            // The entry is already added, so the loop skips the final Add to avoid
                            // listing it twice.
                            continue;
                        }

                        //not empty
                        if (mad.Length != 0)
                        {
                            if (string.IsNullOrEmpty(comp.ErrorText))
                                comp.Status = SessionStatus.Trace;
                            else
                                comp.Status = SessionStatus.OfflineTrace;

                        }
                        else // empty dump file
                            if (string.IsNullOrEmpty(comp.ErrorText))
                                comp.Status = SessionStatus.Trace;
                            else
                                comp.Status = SessionStatus.ErrorOpening;

                    }
                    else
                        comp.Status = SessionStatus.ErrorConnecting;
                }

                // Paths ending in ".err" reach here with the connecting error as status.
                ds.ComputerList.Add(comp);
            }

            ds.PathManagedObject = pathManagedObject;
            return ds;
        }
    }
}
