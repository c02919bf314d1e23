/*
 * Holds one found shortcut: display name, .lnk file path and target path.
 */
namespace CommonHelper.SingleClass
{
    public class ShortCutModel
    {
        public string Name { get; set; }
        public string Filepath { get; set; }
        /// <summary>
        /// 快捷方式目标（用于桌面快捷方式删除）
        /// </summary>
        public string FileTargetPath { get; set; }
    }
}
