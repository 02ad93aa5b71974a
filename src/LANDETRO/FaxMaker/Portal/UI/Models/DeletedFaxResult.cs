namespace LANDETRO.FaxMaker.Portal.UI.Models
{
	/// <summary>
	/// Individual fax receiver sent result, indicating whether the send was successful.
	/// </summary>
	public class DeletedFaxResult
	{
		/// <summary>
		/// The fax receiver's recipient value.
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// An error code, indicating any relevant results.
		/// </summary>
        public long Status { get; set; }
	}
}
