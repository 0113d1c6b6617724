namespace CoreFramework {
    /// <summary>
    /// Data saved through the SaveDataService. Load answers false when there is no save file, and
    /// LoadDefaultData is then used.
    /// </summary>
    public interface ISavable {
        bool Load();

        void Save(bool immediate = false);

        void RegisterSavable();

        void LoadDefaultData();

        string GetRelativeFilePath();
    }
}
