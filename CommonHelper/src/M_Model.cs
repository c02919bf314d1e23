namespace M_Model.Model
{
    /// <summary>
    /// 硬盘分区（GB）
    /// </summary>
    public class M_HardDiskPartition
    {
        public string PartitionName { get; set; }
        public double SumSpace { get; set; }
        public double FreeSpace { get; set; }
    }

    /// <summary>
    /// 进程信息
    /// </summary>
    public class M_ProcessInfo
    {
        public string ProcessName { get; set; }
        public string FileName { get; set; }
    }
}
