namespace SyriZo.Models
{
    public class DefaultPluginPath
    {
        public string path { get; set; }

        public bool status { get; set; }
    }
}
