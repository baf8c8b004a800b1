namespace TelneLor.Server.Interfaces
{
    /// <summary>
    /// A named server setting and its value as stored.
    /// </summary>
    public interface ISetting
    {
        string Name { get; }

        string Value { get; set; }

        int GetInt32Value();

        ISetting Clone();

        void Save();
    }
}
