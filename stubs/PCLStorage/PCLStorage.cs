// Stand-in for PCLStorage: LocalStorage is the folder <device>/local/ on disk, where <device> is
// $DEVICE_DATA (read on every call) or a "device" folder under the local application data.
using System;
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum ExistenceCheckResult { NotFound, FileExists, FolderExists }

    /// <summary>
    /// Holds only two options, where PCLStorage also offers GenerateUniqueName and FailIfExists.
    /// </summary>
    public enum CreationCollisionOption { ReplaceExisting, OpenIfExists }

    /// <summary>
    /// Only these members: PCLStorage's IFile also has OpenAsync, RenameAsync and MoveAsync, and
    /// there the text read and write are extension methods.
    /// </summary>
    public interface IFile
    {
        string Name { get; }
        string Path { get; }
        Task<string> ReadAllTextAsync();
        Task WriteAllTextAsync(string contents);
        Task DeleteAsync();
    }

    /// <summary>
    /// PCLStorage's IFolder also has Name, Path, DeleteAsync and members to create, get and list
    /// folders and files.
    /// </summary>
    public interface IFolder
    {
        Task<ExistenceCheckResult> CheckExistsAsync(string name);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
        Task<IFile> GetFileAsync(string name);
    }

    public class FileSystem
    {
        public static FileSystem Current { get; } = new FileSystem();

        public IFolder LocalStorage
        {
            get
            {
                return new LocalFolder(DeviceFolder.Combine("local"));
            }
        }
    }

    internal class LocalFolder : IFolder
    {
        public LocalFolder(string path) => Path = path;

        public string Path { get; }

        private string Child(string name) => System.IO.Path.Combine(Path, name);

        public Task<ExistenceCheckResult> CheckExistsAsync(string name) => Task.FromResult(
            File.Exists(Child(name)) ? ExistenceCheckResult.FileExists
            : Directory.Exists(Child(name)) ? ExistenceCheckResult.FolderExists
            : ExistenceCheckResult.NotFound);

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            Directory.CreateDirectory(Path);
            var path = Child(desiredName);
            if (!File.Exists(path) || option == CreationCollisionOption.ReplaceExisting)
                File.WriteAllText(path, "");
            return Task.FromResult<IFile>(new LocalFile(path));
        }

        public Task<IFile> GetFileAsync(string name)
        {
            var path = Child(name);
            if (!File.Exists(path)) throw new FileNotFoundException("File not found", path);
            return Task.FromResult<IFile>(new LocalFile(path));
        }
    }

    internal class LocalFile : IFile
    {
        public LocalFile(string path) => Path = path;

        public string Name => System.IO.Path.GetFileName(Path);
        public string Path { get; }

        public Task<string> ReadAllTextAsync() => Task.FromResult(File.ReadAllText(Path));

        public Task WriteAllTextAsync(string contents)
        {
            File.WriteAllText(Path, contents ?? "");
            return Task.CompletedTask;
        }

        public Task DeleteAsync()
        {
            if (!File.Exists(Path)) throw new FileNotFoundException("File not found", Path);
            File.Delete(Path);
            return Task.CompletedTask;
        }
    }
}
