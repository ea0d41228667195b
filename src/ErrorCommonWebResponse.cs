/// <summary>
/// Error reply: the shared response fields plus a plain string payload.
/// </summary>
public class ErrorCommonWebResponse : WebBaseResponse {
    public string response;
}
