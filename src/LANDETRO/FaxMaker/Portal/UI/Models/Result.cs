namespace LANDETRO.FaxMaker.Portal.UI.Models
{
	/// <summary>
	/// Valid is derived, not stored, so a result counts as failed exactly when ErrorMessage holds
	/// any text, and both null and empty mean success.
	/// </summary>
	public class Result 
    {
        /// <summary>
        /// Specifies if this result is valid or not.
        /// (No error message)
        /// </summary>
        public bool Valid { get { return string.IsNullOrEmpty(ErrorMessage); } }
        
        /// <summary>
        /// An error message returned by the api.
        /// </summary>
        public string ErrorMessage { get; set; }
	}
}
