// Stand-in for Cyneno's REST server: the records it keeps and sends (keys go out in lower camel case).
namespace Cyneno.Server
{
    public class User
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Ssoid { get; set; }
        public string Dateregistered { get; set; }
        public string Dateupdated { get; set; }
    }

    public class Quote
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public string Author { get; set; }
        public int Priority { get; set; }
    }

    public class Example
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string Tag { get; set; }
        public string Description { get; set; }
        public int Priority { get; set; }
    }

    public class SampleTag
    {
        public string Id { get; set; }
        public string Iditem { get; set; }
        public string Description { get; set; }
    }

    /// <summary>What every user-owned record has.</summary>
    public class Record
    {
        public string Id { get; set; }
        public string Idowner { get; set; }
        public string Iditem { get; set; }
    }

    public class Item : Record
    {
        public string Dateregistered { get; set; }
        public string Dateupdated { get; set; }
        public string Type { get; set; }
        public string Origin { get; set; }
        public int Priority { get; set; }
        public string Due { get; set; }
        public string Dayofweek { get; set; }
        public string Description { get; set; }
        public string Note { get; set; }
        public int Favorite { get; set; }
        public int Accomplished { get; set; }
        public int Deleted { get; set; }
        public int Active { get; set; }
    }

    public class ItemTag : Record
    {
        public string Idtag { get; set; }
        public string Description { get; set; }
    }

    public class ItemHistory : Record
    {
        public string Date { get; set; }
        public int Checked { get; set; }
        public int Accomplished { get; set; }
        public int Created { get; set; }
        public int Deleted { get; set; }
    }
}
