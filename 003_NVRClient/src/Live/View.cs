/*
 * Holds a view's name, mode and camera string; ToString joins them with tabs, so "A", "B", "C"
 * gives "A\tB\tC", and a null part becomes empty.
 */
using System;

namespace NVRClient.Live
{
    public class View
    {
        public String Name
        {
            get;
            set;
        }

        public String Mode
        {
            get;
            set;
        }

        public String Cameras
        {
            get;
            set;
        }

        public override String ToString()
        {
            return Name + "\t" + Mode + "\t" +Cameras;
        }
    }
}
