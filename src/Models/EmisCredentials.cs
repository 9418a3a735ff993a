namespace ApplicationManager.Models
{
    class EmisCredentials
    {
        public string Ip { get; }
        public string Db { get; }
        public string Username { get; }
        public string Password { get; }
        public string SupplierId { get; }
        public string Uci { get; }
        public string VolumeGroup { get; }

        public EmisCredentials(string ip, string db, string username, string password, string supplierId, string uci, string volumeGroup)
        {
            Ip = ip;
            Db = db;
            Username = username;
            Password = password;
            SupplierId = supplierId;
            Uci = uci;
            VolumeGroup = volumeGroup;
        }
    }
}
