namespace Veldalin.Ditto.Models
{
    /*
     * Sample JSON Payload for a PDF request
       { "pdf_report": {
          "company_id": "123",
          "template_name": "name of pdf template",
          "xml": "base64.encode(<xml data>)"
       }}
     */
    public class PdfRequestBody
    {
        /// <summary>
        /// Creates pdf_report here so callers can set its fields without a null check.
        /// </summary>
        public PdfRequestBody()
        {
            pdf_report = new Pdf_Report();
        }

        /// <summary>
        /// Lower-case property names are serialized unchanged and form the JSON keys the service
        /// expects.
        /// </summary>
        public Pdf_Report pdf_report { get; set; }
    }

    public class Pdf_Report
    {
        public string xml { get; set; }
        public string company_id { get; set; }
        public string template_name { get; set; }
    }
}
