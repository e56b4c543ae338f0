namespace Vnml {
    public enum VnmlInitialStartType {
        /// <summary>
        /// ノベルからスタートします
        /// </summary>
        Novel,
        /// <summary>
        /// 指定されたシーンからスタートします
        /// </summary>
        LoadScene,
    }
} // namespace Vnml
