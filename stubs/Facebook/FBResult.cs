// Stand-in for the Facebook sign-in SDK (old Unity SDK surface): the answer to a login or a Graph API call (JSON text, or an error).
public class FBResult
{
	internal FBResult(string text, string error)
	{
		this.Text = text;
		this.Error = error;
	}

	public string Text { get; }

	public string Error { get; }
}
