// Replaces ZipStorer (the zip-writing library the game used): writes a real zip file through
// System.IO.Compression, with only the calls the game makes.
using System;
using System.IO;
using System.IO.Compression;

/// <summary>
/// A zip file being written; Dispose finishes and closes it.
/// </summary>
public class ZipStorer : IDisposable
{
    /// <summary>
    /// How an entry is stored: the game stores each as it is.
    /// </summary>
    public enum Compression
    {
        Store
    }

    protected ZipArchive mArchive;

    protected ZipStorer(string filename, string comment)
    {
        mArchive = new ZipArchive(new FileStream(filename, FileMode.Create, FileAccess.ReadWrite), ZipArchiveMode.Create);
        mArchive.Comment = comment;
    }

    /// <summary>
    /// Creates (or replaces) the zip file at the path.
    /// </summary>
    public static ZipStorer Create(string _filename, string _comment)
    {
        return new ZipStorer(_filename, _comment);
    }

    /// <summary>
    /// Adds the file at the path under the given name, dated with its last write time.
    /// </summary>
    public void AddFile(Compression _method, string _pathname, string _filenameInZip, string _comment)
    {
        using (FileStream stream = new FileStream(_pathname, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
            AddStream(_method, _filenameInZip, stream, File.GetLastWriteTime(_pathname), _comment);
        }
    }

    /// <summary>
    /// Adds what is left of the stream under the given name; the stream stays open.
    /// </summary>
    public void AddStream(Compression _method, string _filenameInZip, Stream _source, DateTime _modTime, string _comment)
    {
        CompressionLevel level = _method == Compression.Store ? CompressionLevel.NoCompression : CompressionLevel.Optimal;
        ZipArchiveEntry entry = mArchive.CreateEntry(_filenameInZip, level);
        entry.LastWriteTime = _modTime;
        entry.Comment = _comment;
        using (Stream target = entry.Open())
        {
            _source.CopyTo(target);
        }
    }

    public void Dispose()
    {
        mArchive.Dispose();
    }
}
