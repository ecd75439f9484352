namespace Veldalin.Vdc.Navisworks.Integration
{
    /// <summary>
    /// Values a command handler returns to the host from ExecuteCommand.
    /// </summary>
    public static class ReturnCode
    {
        public const int Handled = 0;
        public const int NotHandled = 1;
    }
}
