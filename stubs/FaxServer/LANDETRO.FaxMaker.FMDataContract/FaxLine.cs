// Stand-in for the fax server's monitor data contracts: a fax line as the monitor shows it.
namespace LANDETRO.FaxMaker.FMDataContract
{
    public class FaxLine
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Number { get; set; }

        public LineState State { get; set; }

        /// <summary>
        /// Whether the line writes debug logs.
        /// </summary>
        public bool Debug { get; set; }

        /// <summary>
        /// The number of the fax the line sends or receives; null while it is idle.
        /// </summary>
        public string Fax { get; set; }
    }
}
