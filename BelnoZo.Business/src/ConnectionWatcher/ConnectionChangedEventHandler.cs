namespace BelnoZo.Business.ConnectionWatcher {
	/// <summary>
	/// For firing events when the connection changes.
	/// </summary>
	public delegate void ConnectionChangedEventHandler(object sender,ConnectionEventArgs e);
}
