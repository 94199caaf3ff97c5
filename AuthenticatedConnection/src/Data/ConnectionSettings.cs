namespace AuthenticatedConnection.Data
{
    /// <summary>
    /// Class for holding connection settings when creating connections.
    /// This clas only returns the settings given
    /// </summary>
    public struct ConnectionSettings
    {
		/// <summary>
		/// Secure is carried but not passed to ConnectionInfo by the persistent manager.
		/// </summary>
		public string HostName;
    	public int Port;
    	public bool Secure;
    }
}
