namespace Veldalin.Vdc.Utilities
{
    /// <summary>
    /// Wrapper around successful or unsuccessful calls against the Veldalin API.  Data appropriate only in the event
    /// of a successful attempt.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Result<T>
    {
        /// <summary>
        /// If the call is successful the data referenced will be valid and populated.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// The data returned by the API call
        /// </summary>
        public T Data { get; set; }
    }
}
