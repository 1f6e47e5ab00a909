/*
 * Event argument that passes a received data stream to handlers, stored as given in the public
 * DataStream field.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.Windows.Forms;
using System.Xml.Serialization;

using ompMonitorUI;
using xUtility;

namespace weltarel.Michigan.Jlc.Pipe
{
    public class RecvEventArgs : EventArgs
    {
        public Stream DataStream;

        public RecvEventArgs( Stream dataStream )
        {
            this.DataStream = dataStream;
        }
    }
}
