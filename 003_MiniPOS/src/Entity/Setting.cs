namespace MiniPOS.Entity
{
    /// <summary>
    /// One stored group of settings: SettingType tells which, and Data holds them as JSON.
    /// </summary>
    public class Setting : Base.BaseModel
    {
        public int SettingType { get; set; }

        public string Data { get; set; }
    }
}
