namespace PririTor
{
    /// <summary>
    /// OK and Success name the same outcome.
    /// </summary>
    public enum ResultCode
    {
        OK,
        Success = OK,
        EmpyResult,
        ParseError,
        ServerError,
        WebError,
        UnkownError
    }
}
