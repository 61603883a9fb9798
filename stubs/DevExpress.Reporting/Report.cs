// Stand-in for DevExpress reporting (XtraReport, JsonDataSource), which no registry serves here.
using System.IO;
using System.Threading.Tasks;

namespace DevExpress.DataAccess.Json
{
    public class CustomJsonSource(string json)
    {
        public string Json { get; } = json;
    }

    public class JsonDataSource
    {
        public CustomJsonSource? JsonSource { get; set; }

        public void Fill()
        {
        }
    }
}

namespace DevExpress.XtraReports.UI
{
    public class XtraReport
    {
        public object? DataSource { get; set; }

        public void LoadLayoutFromXml(Stream stream, bool throwOnError)
        {
        }

        public Task ExportToPdfAsync(Stream stream) => Task.CompletedTask;

        public Task ExportToXlsxAsync(Stream stream) => Task.CompletedTask;
    }
}
