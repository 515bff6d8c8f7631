// Stand-in for the Facebook sign-in SDK (old Unity SDK surface): its delegates and the HTTP method of a Graph API call.
public delegate void InitDelegate();

public delegate void FacebookDelegate(FBResult result);

namespace Facebook
{
	public enum HttpMethod
	{
		GET
	}
}
