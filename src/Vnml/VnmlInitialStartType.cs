namespace Vnml {
    public enum VnmlInitialStartType {
        /// <summary>
        /// ノベルからスタートします
        /// </summary>
        LabelStart,
        /// <summary>
        /// 指定されたシーンからスタートします
        /// </summary>
        LoadScene,
    }
} // namespace Vnml
