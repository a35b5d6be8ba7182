using System;
using System.IO;
using System.Linq;
using System.Threading;
using Ixnerix.Breezer.AudioKernel;
using Ixnerix.Breezer.Services;
using Ixnerix.Breezer.Services.Feeds;
using Ixnerix.Solvorix.Core;
using NAudio.Wave;
using Xunit;

namespace Breezer.Tests
{
    /// <summary>
    /// Breezer's core jobs that load no WPF type: the news feed parsers, the looping audio
    /// stream, the database entities on the shipped schema, and the player server check.
    /// </summary>
    public class CoreTests : IDisposable
    {
        private readonly string folder;

        public CoreTests()
        {
            // A folder per instance, since xUnit builds one instance per test, so tests never
            // share files.
            folder = Path.Combine(Path.GetTempPath(), "core-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // A file still held open must not fail the test, so the delete is best effort.
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        private string Write(string name, string text)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void RssFeedGivesItsItemsWithTheChannelTitle()
        {
            string feed = Write("news.rss", @"<?xml version=""1.0""?>
<rss version=""2.0"" xmlns:atom=""http://www.w3.org/2005/Atom"">
  <channel>
    <title>Breezer News</title>
    <atom:link href=""http://127.0.0.1/news.rss"" rel=""self"" />
    <item><title>Loops pack</title><link>http://127.0.0.1/1</link><pubDate>Mon, 06 May 2024 10:00:00 GMT</pubDate><description>New loops</description><guid>g1</guid></item>
    <item><title>Update</title><link>http://127.0.0.1/2</link><pubDate>Tue, 07 May 2024 10:00:00 GMT</pubDate><description>Version 2</description><guid>g2</guid></item>
  </channel>
</rss>");
            var items = new RssParser().Parse(feed);

            Assert.NotNull(items);
            Assert.Equal(new[] { "Loops pack", "Update" }, items.Select(i => i.Title));
            Assert.All(items, i => Assert.Equal("Breezer News", i.Source));
            Assert.Equal("g2", items[1].Guid);
            Assert.Equal("http://127.0.0.1/1", items[0].Link);
        }

        [Fact]
        public void AtomFeedGivesItsEntriesAndAFeedWithoutTitleGivesNull()
        {
            const string atom = @"<?xml version=""1.0""?>
<feed xmlns=""http://www.w3.org/2005/Atom"">
  {0}
  <entry><title>Loops pack</title><link href=""http://127.0.0.1/1"" /><id>urn:1</id><published>2024-05-06T10:00:00Z</published><summary>New loops</summary></entry>
</feed>";
            var items = new AtomParser().Parse(Write("news.atom", string.Format(atom, "<title>Breezer Atom</title>")));

            Assert.Equal("Loops pack", items.Single().Title);
            Assert.Equal("http://127.0.0.1/1", items[0].Link);
            Assert.Equal("urn:1", items[0].Guid);
            Assert.Equal("Breezer Atom", items[0].Source);
            Assert.Null(new AtomParser().Parse(Write("untitled.atom", string.Format(atom, string.Empty))));
        }

        [Fact]
        public void RdfFeedGivesItsItemsAlsoWithoutSlashSection()
        {
            string feed = Write("news.rdf", @"<?xml version=""1.0""?>
<rdf:RDF xmlns:rdf=""http://www.w3.org/1999/02/22-rdf-syntax-ns#"" xmlns=""http://purl.org/rss/1.0/"" xmlns:slash=""http://purl.org/rss/1.0/modules/slash/"">
  <channel rdf:about=""http://127.0.0.1/""><title>Breezer RDF</title><link>http://127.0.0.1/</link><description>News</description></channel>
  <item rdf:about=""http://127.0.0.1/1""><title>Loops pack</title><link>http://127.0.0.1/1</link><description>New loops</description><slash:section>loops</slash:section></item>
  <item rdf:about=""http://127.0.0.1/2""><title>Update</title><link>http://127.0.0.1/2</link><description>Version 2</description></item>
</rdf:RDF>");
            var items = new RdfParser().Parse(feed);

            Assert.NotNull(items);
            Assert.Equal(new[] { "Loops pack", "Update" }, items.Select(i => i.Title));
            Assert.Equal("loops", items[0].PubDate);
            Assert.Equal(string.Empty, items[1].PubDate);
            Assert.Equal("http://127.0.0.1/2", items[1].Guid);
            Assert.All(items, i => Assert.Equal("Breezer RDF", i.Source));
        }

        /// <summary>
        /// A one-second 16-bit stereo WAV at 8000 Hz whose left sample is the frame index / 8000,
        /// so a read sample tells the time it came from.
        /// </summary>
        private string WriteRampWav()
        {
            string path = Path.Combine(folder, "ramp.wav");
            using (var writer = new WaveFileWriter(path, new WaveFormat(8000, 16, 2)))
            {
                for (int frame = 0; frame < 8000; frame++)
                {
                    // At most 7999 * 4 = 31996, which stays inside a short. Frame 2000 gives 8000,
                    // which reads back as 8000 * 4 / 4 / 8000 = 0.25 s.
                    short value = (short)(frame * 4);
                    writer.WriteSample(value / 32768f);
                    writer.WriteSample(0.25f);
                }
            }
            return path;
        }

        [Fact]
        public void LoopStreamRepeatsTheRangeThroughItsBuffer()
        {
            using (var reader = new WaveFileReader(WriteRampWav()))
            using (var stream = new LoopStream(reader, 2, 8000))
            {
                int volumeEvents = 0;
                stream.StreamVolumeChanged += (s, e) => volumeEvents++;
                stream.EnableLooping = true;
                stream.RepeatStart = 250;
                stream.RepeatEnd = 500;

                // Two of the stream's blocks (8 bytes a frame, 266 frames a block at 8000 Hz) a read.
                var buffer = new byte[4256];
                var times = new System.Collections.Generic.List<float>();
                // Six seconds of reads through a one-second file: the stream must keep serving
                // the range without its buffer overflowing.
                for (int read = 0; read < 6 * 64000 / buffer.Length; read++)
                {
                    // 384000 / 4256 gives 90 reads, and each must be served in full. 64000 is one
                    // second of output: 8000 frames of two 4-byte floats.
                    Assert.Equal(buffer.Length, stream.Read(buffer, 0, buffer.Length));
                    for (int i = 0; i < buffer.Length; i += 8)
                        times.Add(BitConverter.ToSingle(buffer, i) * 32768f / 4 / 8000);
                    // The right channel is fixed at 0.25. It is compared to three places because
                    // the file stores it as 16-bit.
                    Assert.Equal(0.25f, BitConverter.ToSingle(buffer, 4), 3);
                }

                // After the first pass to the range's end, every sample lies in [0.25 s, 0.5 s].
                var looped = times.SkipWhile(t => t < 0.49f).Skip(1).ToList();
                // The first pass to 0.5 s is under a tenth of the roughly 5.7 s read, so most
                // samples must come from the loop.
                Assert.True(looped.Count > times.Count / 2);
                // The upper bound leaves 40 ms past the range's end, a little more than one
                // 266-frame block (33 ms).
                Assert.All(looped, t => Assert.InRange(t, 0.249f, 0.54f));
                // A sample near 0.25 s shows that playback jumped back to the start rather than
                // stalling near the end.
                Assert.Contains(looped, t => t < 0.26f);
                // RepeatStart and RepeatEnd are in milliseconds here, so the position must stay
                // inside the 250 to 500 ms range, give or take a block.
                Assert.InRange(stream.CurrentTime.TotalMilliseconds, 240, 540);
                Assert.True(volumeEvents > 0);

                // Flushing drops what the buffer holds, so the next read comes from the source.
                stream.RepeatStart = stream.RepeatEnd = -1;
                // The range is cleared with -1 so that the read below is not pulled back into it.
                stream.EnableLooping = false;
                stream.CurrentTime = TimeSpan.FromMilliseconds(900);
                stream.FlushInternalBuffer();
                // Eight bytes is one frame. Its left sample should tell 900 ms, within 10 ms.
                stream.Read(buffer, 0, 8);
                Assert.InRange(BitConverter.ToSingle(buffer, 0) * 32768f / 4 / 8000, 0.89f, 0.91f);

                // A read of the whole buffer (16 blocks) fills it exactly and gets all of it.
                stream.FlushInternalBuffer();
                // 16 * 2128 = 34048 bytes.
                var whole = new byte[16 * 2128];
                Assert.Equal(whole.Length, stream.Read(whole, 0, whole.Length));
            }
        }

        [Fact]
        public void ProxyLauncherSeesTheServerByItsMutex()
        {
            // This fails if a real player server is running on the machine.
            Assert.False(ProxyLauncher.IsAlreadyRunning());

            var held = new ManualResetEvent(false);
            var release = new ManualResetEvent(false);
            // A mutex must be released by the thread that owns it, so one thread takes it, holds
            // it and releases it.
            var server = new Thread(() =>
            {
                bool createdNew;
                // This name must be the one ProxyLauncher.IsAlreadyRunning looks for.
                using (var mutex = new Mutex(true, StringHelper.DecodeFromBase64("U291bmRyb3BsZXRWNC4wXjk1QjgzRTQwODZGMTQyNjdBNzAyNjMzQzNFRTA5RDVG"), out createdNew))
                {
                    held.Set();
                    release.WaitOne();
                    mutex.ReleaseMutex();
                }
            });
            server.Start();
            held.WaitOne();
            try
            {
                Assert.True(ProxyLauncher.IsAlreadyRunning());
            }
            finally
            {
                // Releasing in finally lets the thread end even when the assertion fails, so Join
                // cannot hang.
                release.Set();
                server.Join();
            }
        }
    }

    /// <summary>
    /// The shipped Solvorix.conf and ResetDatabase.sql on the SQL Compact stand-in. Tag and the
    /// shadows that hold tags load WPF (Tag keeps a System.Windows.Media.Color), so under Mono the
    /// tag-file bridge is checked through the schema's SQL and the named procedures.
    /// </summary>
    [Collection("Solvorix")]
    public class CoreDatabaseTests : IDisposable
    {
        /// <summary>
        /// The server is static: the configuration is loaded once and shared by every test in the
        /// Solvorix collection.
        /// </summary>
        private static SolvorixServer server;
        private readonly string folder;

        public CoreDatabaseTests()
        {
            folder = Path.Combine(Path.GetTempPath(), "coredb-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string programFolder = AppDomain.CurrentDomain.BaseDirectory;
            if (server == null)
            {
                server = new SolvorixServer(true);
                server.LoadConfiguration(Path.Combine(programFolder, "Solvorix.conf"));
            }
            // Each test gets a fresh database file in its own folder.
            server.ConnectionString = "Data Source=" + Path.Combine(folder, "library.sqlite");
            Gateway.ExecuteScript(File.ReadAllText(Path.Combine(programFolder, "Data", "Schemas", "ResetDatabase.sql")), true);
        }

        public void Dispose()
        {
            // The connection string is cleared so that no later test reaches a deleted file.
            server.ConnectionString = null;
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        private static string[] Names(System.Data.DataTable table)
        {
            return table.Rows.Cast<System.Data.DataRow>().Select(r => (string)r["Name"]).ToArray();
        }

        [Fact]
        public void TheResetSchemaHoldsTheLibraryAndItsNamedProcedures()
        {
            Assert.Equal("2.2", Gateway.ExecuteScalarCommand("SELECT Value FROM Parameters WHERE Name=@0", "Schema"));
            Assert.Equal(new[] { "Drums", "Bass", "Synth", "Vocals", "FX" }, Names(Gateway.RequestDataTable("TagList")));

            int drums = (int)Gateway.ExecuteScalarCommand("SELECT Id FROM Tags WHERE Name=@0", "Drums");
            int synth = (int)Gateway.ExecuteScalarCommand("SELECT Id FROM Tags WHERE Name=@0", "Synth");
            // Bass and FX become children of Drums, which leaves three root tags.
            Gateway.ExecuteScalarCommand("UPDATE Tags SET Parent=@0 WHERE Name IN (@1, @2)", drums, "Bass", "FX");
            Assert.Equal(new[] { "Drums", "Synth", "Vocals" }, Names(Gateway.RequestDataTable("FetchRootTags")));
            // The children of Drums move to Synth, as the count of 2 below shows.
            Gateway.ExecuteScalarCommand("UpdateParentOfChildTags", synth, drums);
            Assert.Equal(2, Gateway.ExecuteScalarCommand("SELECT COUNT(*) FROM Tags WHERE Parent=@0", synth));

            Gateway.ExecuteScalarCommand("INSERT INTO FileSystemItems (Folder, Filename, Hash) VALUES (@0, @1, @2)", folder, "kick.wav", "h1");
            int file = (int)Gateway.ExecuteScalarCommand("SELECT Id FROM FileSystemItems WHERE Filename=@0", "kick.wav");
            Gateway.ExecuteScalarCommand("INSERT INTO TagsForFile (File, Tag) VALUES (@0, @1)", file, synth);
            Gateway.ExecuteScalarCommand("INSERT INTO Annotations (File, Position, Text) VALUES (@0, @1, @2)", file, 4410, "drop");
            Assert.Equal(1, Gateway.ExecuteScalarCommand("SELECT COUNT (*) FROM TagsForFile WHERE Tag=@0", synth));
            Assert.Equal("kick.wav", Gateway.ExecuteScalarCommand("SELECT Filename FROM TAGFILE WHERE TAG_ID = @0", synth));
            Assert.Equal("drop", Gateway.RequestDataTable("GetAnnotationsForFile", file).Rows[0]["Text"]);
            Assert.Contains("FileSystemItems", Gateway.RequestDataTable("USP_LISTCOMPONENTS").Rows.Cast<System.Data.DataRow>().Select(r => (string)r["Name"]));
        }

        [Fact]
        public void AFileHashIsSavedAndReadBackThroughTheMapping()
        {
            var hash = new FileHash(folder, "0123456789abcdef0123456789abcdef", "kick.wav");
            hash.Save();
            Assert.True(hash.Identity > 0);
            Assert.Equal(1, Gateway.ExecuteScalarCommand("select count(*) from tblHashCacheEntry"));

            // The cache is flushed so that the read below builds a new object from the row, which
            // NotSame checks.
            server.FlushCache();
            var read = Gateway.RequestEntity<FileHash>(hash.Identity);
            Assert.NotSame(hash, read);
            Assert.Equal(new[] { folder, hash.Hash, "kick.wav" }, new[] { read.Folder, read.Hash, read.Filename });
        }
    }
}
