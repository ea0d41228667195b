/// <summary>
/// Success reply whose payload is a CodeResponse of counts and item strings.
/// </summary>
public class SuccessWebCodeResponse : WebBaseResponse {
    public CodeResponse response;
}

public class CodeResponse {
    public int coins = 0;
    public int gems = 0;

    public string hat = string.Empty;
    public string toy = string.Empty;
}
