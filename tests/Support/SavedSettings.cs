using System;
using System.IO;

namespace Melsarex.Tests
{
    /// <summary>
    /// The program's settings file as it was before a test; Dispose puts it back.
    /// </summary>
    public sealed class SavedSettings : IDisposable
    {
        public static readonly string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MelsaRex", "Particitoo", "Particitoo.xml");
        private readonly byte[] m_saved = File.Exists(FilePath) ? File.ReadAllBytes(FilePath) : null;

        public void Dispose()
        {
            if (m_saved != null)
                File.WriteAllBytes(FilePath, m_saved);
            else if (File.Exists(FilePath))
                File.Delete(FilePath);
        }
    }
}
