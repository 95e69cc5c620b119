/*
 * Holds one sender-name record built from the text fields of a server reply row. The constructor
 * turns the default flag into a bool. It also maps the state text, regardless of case, to a
 * SenderStatus and a fixed spelling.
 */
using System;

namespace SMSManager
{
    public class Sender
    {
        private int _ID;
        private string _SenderName;
        private string _State;
        private string _ActiveState;
        private bool _ISDefult;
        private Senders.SenderStatus _Status;

        public Sender(int id,string sendername,string state,string activestate,string isdefault)
        {
            ID = id;
            SenderName = sendername;           
            ActiveState = activestate;
            // The sender is marked default only when isdefault is exactly "1"; any other text,
            // including "true", gives false.
            if (isdefault == "1")
                ISDefult = true;
            else
                ISDefult = false;
            // state must not be null, or ToLower throws. For example "ACTIVATE" gives Status
            // Activated and State "Activate". Unknown text is stored in State as given, and Status
            // keeps its default, Activated, because that is the enum's first member.
            switch (state.ToLower())
            {
                case "activate":
                    this.Status = Senders.SenderStatus.Activated;
                    state = "Activate";
                    break;

                case "deactivate":
                    this.Status = Senders.SenderStatus.DeActivated;
                    state = "Deactivate";
                    break;

                case "new":
                    this.Status = Senders.SenderStatus.New;
                    state = "New";
                    break;
            }
            this.State = state;
        }

        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        public string SenderName
        {
            get { return _SenderName; }
            set { _SenderName = value; }
        }
        public string State
        {
            get { return _State; }
            set { _State = value; }
        }
        public string ActiveState
        {
            get { return _ActiveState; }
            set { _ActiveState = value; }
        }
        public bool ISDefult
        {
            get { return _ISDefult; }
            set { _ISDefult = value; }
        }
        public Senders.SenderStatus Status
        {
            get { return _Status; }
            set { _Status = value; }
        }
    }
}
