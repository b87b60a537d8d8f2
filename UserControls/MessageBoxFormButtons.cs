namespace UserControls
{
    /// <summary>The buttons a MessageBoxForm shows. Ok and Yes_No are the spellings some callers use.</summary>
    public enum MessageBoxFormButtons
    {
        OK,
        YesNo,
        Ok = OK,
        Yes_No = YesNo
    }
}
