namespace BelnoZo.Business.Syncing {
	/// <summary>
	/// Asynchronous opertation to handle server errors.
	/// </summary>
	public delegate void ErrorReportEventHandler(object sender,ErrorReportEventArgs e);
}
