/// <summary>
/// Reply fields shared by the success and error response types.
/// </summary>
public class WebBaseResponse {
    public long date;
    public bool success;
    public int responseCode;
}
