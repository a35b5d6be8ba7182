using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using Ixnerix.Solvorix.Core;
using Xunit;

namespace Breezer.Tests
{
    [CollectionDefinition("Solvorix", DisableParallelization = true)]
    public class SolvorixCollection { }

    /// <summary>
    /// The ORM's jobs through SolvorixServer, the XML domain configuration and the SQL Compact
    /// stand-in on SQLite files.
    /// </summary>
    [Collection("Solvorix")]
    public class SolvorixTests : IDisposable
    {
        public enum LoopKind { OneShot, Drums, Bass }

        /// <summary>An entity built like the program's Tag: parent kept as an identity until read, child list, bridged loops.</summary>
        public class Genre : Entity
        {
            private int identity;
            private string name;
            private int? rank;
            private object parent;
            private RelationList<Genre> children;
            private BridgeRelationList<Loop> loops;

            public Genre() { }
            public Genre(string name) { this.name = name; }

            public int Identity { get { return identity; } set { identity = value; } }
            public string Name { get { return name; } set { OnPropertyChanging("Name"); name = value; OnPropertyChanged("Name"); } }
            public int? Rank { get { return rank; } set { rank = value; OnPropertyChanged("Rank"); } }
            public Genre Parent
            {
                get
                {
                    if (parent is int)
                        parent = Gateway.RequestEntity<Genre>(parent, false);
                    return parent as Genre;
                }
                set { parent = value; OnPropertyChanged("Parent"); }
            }
            public RelationList<Genre> Children { get { return children; } }
            public BridgeRelationList<Loop> Loops { get { return loops; } }
        }

        /// <summary>An entity whose relations load on first use (delayRelationLoad).</summary>
        public class Loop : Entity
        {
            private int identity;
            private string title;
            private int bpm;
            private double gain;
            private DateTime created;
            private LoopKind kind;
            private bool looped;
            private BridgeRelationList<Genre> genres;

            public int Identity { get { return identity; } set { identity = value; } }
            public string Title { get { return title; } set { title = value; OnPropertyChanged("Title"); } }
            public int Bpm { get { return bpm; } set { bpm = value; OnPropertyChanged("Bpm"); } }
            public double Gain { get { return gain; } set { gain = value; } }
            public DateTime Created { get { return created; } set { created = value; } }
            public LoopKind Kind { get { return kind; } set { kind = value; } }
            public bool Looped { get { return looped; } set { looped = value; } }
            public Genre Owner { get; set; }
            public BridgeRelationList<Genre> Genres
            {
                get
                {
                    if (!RelationsLoaded)
                        LoadRelations();
                    return genres;
                }
            }
        }

        /// <summary>An entity that the domain does not map.</summary>
        public class Unmapped : Entity { }

        /// <summary>By identity (@0): read, delete, insert and update.</summary>
        private const string EntityQueries = @"      <queries>
        <q:query q:type=""reader""><q:condition q:type=""classic"" q:leftExpression=""Id"" /></q:query>
        <q:query q:name=""Named"" q:type=""reader""><q:condition q:type=""like"" q:leftExpression=""Name"" q:rightExpression=""Hop"" /></q:query>
        <q:query q:type=""delete""><q:condition q:type=""classic"" q:leftExpression=""Id"" /></q:query>
        <q:query q:type=""save"" q:forUpdate=""false"" />
        <q:query q:type=""save"" q:forUpdate=""true"" />
      </queries>
";

        private const string Configuration = @"<?xml version=""1.0"" encoding=""utf-8""?>
<domain xmlns=""http://www.solvorix.example/page/Open-Source.aspx/schemas/solvorix.configuration.xsd"" xmlns:q=""http://www.solvorix.eu/schemas/solvorix.query.xsd"" name=""Loops"">
  <connectionString>Data Source=not-this-one.sdf</connectionString>
  <caching listTrackingEnabled=""true"" />
  <businessEntities>
    <entity entityName=""Genre"" databaseObjectName=""Genres"">
      <uniqueIdentifier identityColumnName=""Id"" identityPropertyName=""Identity"" />
      <caching lifeTime=""00:10:00"" />
      <properties>
        <property name=""Name"" />
        <property name=""Rank"" nullable=""true"" clrType=""System.Int32"" defaultValue=""1"" />
      </properties>
      <indexes><index name=""ByName""><column name=""Name"" /></index></indexes>
      <relations>
        <relation type=""parentChild"" property=""Parent"" column=""ParentId"" />
        <relation type=""list"" property=""Children"" relatedEntityType=""Breezer.Tests.SolvorixTests+Genre, Breezer.Tests"">
          <q:query q:type=""reader"" q:table=""Genres""><q:condition q:type=""classic"" q:leftExpression=""ParentId"" /></q:query>
        </relation>
        <relation type=""bridged"" property=""Loops"" relatedEntityType=""Breezer.Tests.SolvorixTests+Loop, Breezer.Tests"">
          <bridge bridgeTableName=""GenreLoops"" parentObjectColumnName=""GenreId"" childObjectColumnName=""LoopId"">
            <q:query q:type=""reader"" q:table=""Loops"" q:columns=""Loops.*"">
              <q:joins><q:join q:joinedTable=""GenreLoops""><q:condition q:type=""classic"" q:leftExpression=""Loops.Id"" q:rightExpression=""GenreLoops.LoopId"" /></q:join></q:joins>
              <q:orderBy q:direction=""Ascending""><q:column q:name=""Loops.Title"" /></q:orderBy>
              <q:condition q:type=""classic"" q:leftExpression=""GenreLoops.GenreId"" />
            </q:query>
          </bridge>
        </relation>
      </relations>
" + EntityQueries + @"    </entity>
    <entity entityName=""Loop"" databaseObjectName=""Loops"" delayRelationLoad=""true"">
      <uniqueIdentifier identityColumnName=""Id"" identityPropertyName=""Identity"" />
      <properties>
        <property name=""Title"" />
        <property name=""Bpm"" />
        <property name=""Gain"" />
        <property name=""Created"" />
        <property name=""Kind"" />
        <property name=""Looped"" />
      </properties>
      <relations>
        <relation type=""parentChild"" property=""Owner"" column=""LoopId"" virtual=""true"" />
        <relation type=""bridged"" property=""Genres"" relatedEntityType=""Breezer.Tests.SolvorixTests+Genre, Breezer.Tests"">
          <bridge bridgeTableName=""GenreLoops"" parentObjectColumnName=""LoopId"" childObjectColumnName=""GenreId"">
            <q:query q:type=""reader"" q:table=""Genres"" q:columns=""Genres.*"">
              <q:joins><q:join q:joinedTable=""GenreLoops""><q:condition q:type=""classic"" q:leftExpression=""Genres.Id"" q:rightExpression=""GenreLoops.GenreId"" /></q:join></q:joins>
              <q:condition q:type=""classic"" q:leftExpression=""GenreLoops.LoopId"" />
            </q:query>
          </bridge>
        </relation>
      </relations>
" + EntityQueries + @"    </entity>
  </businessEntities>
</domain>";

        private const string Schema = @"-- schema of the test domain
CREATE TABLE Genres (Id INTEGER PRIMARY KEY AUTOINCREMENT, Name NVARCHAR(100) NOT NULL DEFAULT '', Rank INT NULL, ParentId INT NULL)
GO
CREATE TABLE Loops (Id INTEGER PRIMARY KEY AUTOINCREMENT, Title NVARCHAR(200), Bpm INT NOT NULL DEFAULT 0, Gain FLOAT, Created DATETIME, Kind INT, Looped BIT)
GO
CREATE TABLE GenreLoops (GenreId INT NOT NULL, LoopId INT NOT NULL)
GO
CREATE PROCEDURE GenreList AS SELECT * FROM Genres WHERE Name LIKE @0 ORDER BY Name
GO
";

        private static SolvorixServer server;
        private readonly string folder;

        public SolvorixTests()
        {
            folder = Path.Combine(Path.GetTempPath(), "solvorix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "Solvorix.conf");
            File.WriteAllText(file, Configuration);
            if (server == null)
                server = new SolvorixServer(true);
            server.LoadConfiguration(file);
            server.ConnectionString = "Data Source=" + Path.Combine(folder, "loops.sdf");
            Gateway.ExecuteScript(Schema, true);
        }

        public void Dispose()
        {
            server.ConnectionString = null;
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        private static Loop NewLoop(string title, int bpm)
        {
            var loop = new Loop { Title = title, Bpm = bpm, Gain = 0.5, Created = new DateTime(2024, 5, 6, 7, 8, 9), Kind = LoopKind.Drums, Looped = true };
            loop.Save();
            return loop;
        }

        [Fact]
        public void AMissingConfigurationFileGivesTheOrmsError()
        {
            var other = new SolvorixServer(true);
            var error = Assert.Throws<SolvorixException>(() => other.LoadConfiguration(Path.Combine(folder, "none.conf")));
            Assert.IsType<SolvorixSerializationException>(error.InnerException);
            Assert.Contains("none.conf", error.InnerException.Message);
            Assert.Throws<SolvorixException>(() => new Unmapped());
        }

        [Fact]
        public void AScriptRunsEachBatchAndRollsBackOnAFailure()
        {
            Gateway.ExecuteScript("INSERT INTO Genres DEFAULT VALUES\r\n  go\r\n-- INSERT INTO Genres DEFAULT VALUES\r\nINSERT INTO Genres DEFAULT VALUES\r\nGO\r\nINSERT INTO Genres DEFAULT VALUES", true);
            Assert.Equal(3, Gateway.ExecuteScalarCommand("SELECT COUNT(*) FROM Genres"));

            Assert.Throws<System.Data.SqlServerCe.SqlCeException>(() => Gateway.ExecuteScript("INSERT INTO Genres DEFAULT VALUES\r\nGO\r\nINSERT INTO NoSuchTable DEFAULT VALUES\r\nGO\r\n", true));
            Assert.Equal(3, Gateway.ExecuteScalarCommand("SELECT COUNT(*) FROM Genres"));
        }

        [Fact]
        public void SaveInsertsReadsTheIdentityBackAndUpdates()
        {
            var house = new Genre("House") { Rank = 3 };
            house.Save();
            Assert.True(house.Persisted);
            Assert.False(house.IsChanged);
            Assert.True(house.Identity > 0);

            house.Name = "Deep House";
            Assert.True(house.IsChanged);
            house.Rank = null;
            house.Save(Entity.SaveOptions.BackgroundThread);
            Assert.Equal(1, Gateway.ExecuteScalarCommand("SELECT COUNT(*) FROM Genres"));
            Assert.Equal("Deep House", Gateway.ExecuteScalarCommand("SELECT Name FROM Genres WHERE Id=@0", house));
            Assert.Equal(DBNull.Value, Gateway.ExecuteScalarCommand("SELECT Rank FROM Genres WHERE Id=@0", house.Identity));

            var batch = new[] { new Genre("Dub"), new Genre("Garage"), house };
            house.Name = "House";
            Gateway.ExecuteBatchSave(batch, Entity.SaveOptions.BlockingCall);
            Assert.All(batch, g => Assert.True(g.Identity > 0 && g.Persisted));
            Assert.Equal(3, Gateway.ExecuteScalarCommand("SELECT COUNT(*) FROM Genres"));
            Assert.Equal("House", Gateway.ExecuteScalarCommand("SELECT Name FROM Genres WHERE Id=@0", house));

            Gateway.EnableTransactions = true;
            try { Gateway.RequestDirectPropertySet(house, "Name", "Acid House"); }
            finally { Gateway.EnableTransactions = false; }
            Assert.Equal("Acid House", Gateway.ExecuteScalarCommand("SELECT Name FROM Genres WHERE Id=@0", house));

            var guidInsert = new Ixnerix.Solvorix.Core.Sql.SaveCommand("Genres") { PrimaryKeyIsUniqueIdentifier = true };
            guidInsert.Values.Add("Id", "@solvorix_guid");
            Assert.Contains("@solvorix_guid = NEWID()", guidInsert.Text);
        }

        [Fact]
        public void FetchKeepsOneInstancePerRowUntilItsLifeTimeEnds()
        {
            var loop = NewLoop("Snare", 90);
            new Genre("Trip Hop").Save();
            new Genre("Hip Hop").Save();

            Assert.Same(loop, Gateway.RequestEntity<Loop>(loop.Identity));
            Assert.Same(loop, Gateway.RequestEntityWithQuery<Loop>("SELECT * FROM Loops WHERE Title=@0", "Snare"));
            Assert.Null(Gateway.RequestEntityWithQuery<Loop>("SELECT * FROM Loops WHERE Title=@0", "none"));
            Assert.Null(Gateway.RequestEntity<Loop>(loop.Identity + 100));
            loop.LifeTime = TimeSpan.Zero;
            Thread.Sleep(20);
            Loop read = Gateway.RequestEntity<Loop>(loop.Identity);
            Assert.NotSame(loop, read);
            Assert.Equal(LoopKind.Drums, read.Kind);

            ObservableCollection<Genre> list = Gateway.RequestList<Genre>("GenreList", "%Hop");
            Assert.Equal(new[] { "Hip Hop", "Trip Hop" }, list.Select(g => g.Name));
            Assert.All(list, g => Assert.False(g.IsChanged));

            var filled = new ObservableCollection<Genre>();
            Gateway.RequestListFillAsync(filled, "SELECT * FROM Genres ORDER BY Name DESC", CancellationToken.None);
            Assert.Equal(new[] { "Trip Hop", "Hip Hop" }, filled.Select(g => g.Name));
            Assert.Same(list[0], filled[1]);
        }

        [Fact]
        public void DeleteRemovesTheRowAndTheEntityFromTrackedLists()
        {
            var dub = new Genre("Dub");
            dub.Save();
            new Genre("Dubstep").Save();
            ObservableCollection<Genre> list = Gateway.RequestList<Genre>("SELECT * FROM Genres ORDER BY Name");
            Assert.Equal(2, list.Count);
            Assert.Same(dub, list[0]);

            list[0].Delete();
            Assert.Equal(1, Gateway.ExecuteScalarCommand("SELECT COUNT(*) FROM Genres"));
            Assert.Equal(new[] { "Dubstep" }, list.Select(g => g.Name));
            Assert.Null(Gateway.RequestEntity<Genre>(dub.Identity));
        }

        [Fact]
        public void ASavedDomainLoadsBackWithItsRelationsAndOrder()
        {
            string copy = Path.Combine(folder, "saved.conf");
            Ixnerix.Solvorix.Core.Metadata.Serialization.DomainSerializer.Serialize(copy, server.MetadataStore);
            server.LoadConfiguration(copy);
            server.ConnectionString = "Data Source=" + Path.Combine(folder, "loops.sdf");

            var techno = new Genre("Techno");
            techno.Save();
            techno.Loops.Add(NewLoop("Kick", 130));
            techno.Loops.Add(NewLoop("Clap", 130));
            techno.Save();
            server.FlushCache();
            Assert.Equal(new[] { "Clap", "Kick" }, Gateway.RequestEntity<Genre>(techno.Identity).Loops.Select(l => l.Title));
            var genre = server.MetadataStore.Shadows.Values.Single(s => s.EntityName == "Genre");
            Assert.Equal("Name", genre.Indexes.Single().Columns.Single());
            var rank = genre.PropertiesMap.Single(p => p.PropertyName == "Rank");
            Assert.Equal(new object[] { "System.Int32", "1" }, new[] { rank.DataType, rank.DefaultValue });
            Assert.Equal("Hop", ((Ixnerix.Solvorix.Core.Sql.LikePredicate)server.MetadataStore.Queries["Genre"].SelectQueries[1].WhereExpression.Conditions[0]).RightExpression);
        }

        [Fact]
        public void AnErrorReportBuiltBeforeTheThrowListsTheCreatingCode()
        {
            string report = new SolvorixException("no such loop").ToString();
            Assert.Contains("Frame 0 Method Name:[Breezer.Tests] Breezer.Tests.SolvorixTests.AnErrorReportBuiltBeforeTheThrowListsTheCreatingCode", report);
        }

        [Fact]
        public void RelationsAreSavedWithTheParentAndLoadedBack()
        {
            var electronic = new Genre("Electronic");
            electronic.Save();
            var child = new Genre("Ambient") { Parent = electronic };
            electronic.Children.Add(child);
            Loop pad = NewLoop("Pad", 70), drone = NewLoop("Drone", 60), bell = new Loop { Title = "Bell" };
            electronic.Loops.Add(pad);
            electronic.Loops.Add(drone);
            electronic.Loops.Add(bell);
            electronic.Save();
            Assert.True(child.Persisted && bell.Persisted);
            Assert.Equal(electronic.Identity, Gateway.ExecuteScalarCommand("SELECT ParentId FROM Genres WHERE Id=@0", child));
            Assert.Equal(3, Gateway.ExecuteScalarCommand("SELECT COUNT(*) FROM GenreLoops INNER JOIN Loops ON Loops.Id = LoopId WHERE GenreId=@0", electronic));

            electronic.Loops.Remove(drone);
            // The list's changes are saved in the order they were made: pad stays.
            electronic.Loops.Remove(pad);
            electronic.Loops.Add(pad);
            electronic.Save();
            Assert.Equal(2, Gateway.ExecuteScalarCommand("SELECT COUNT(*) FROM GenreLoops WHERE GenreId=@0", electronic));

            server.FlushCache();
            Genre read = Gateway.RequestEntity<Genre>(electronic.Identity);
            Assert.NotSame(electronic, read);
            Assert.Equal(new[] { "Bell", "Pad" }, read.Loops.Select(l => l.Title));
            Assert.Equal(new[] { "Ambient" }, read.Children.Select(g => g.Name));
            Assert.Same(read, read.Children[0].Parent);
            Assert.Null(read.Parent);

            Loop bellRead = read.Loops[0];
            Assert.False(bellRead.RelationsLoaded);
            Assert.Equal(new[] { "Electronic" }, bellRead.Genres.Select(g => g.Name));
            Assert.True(bellRead.RelationsLoaded);

            read.Loops.Clear();
            read.Save();
            Assert.Equal(0, Gateway.ExecuteScalarCommand("SELECT COUNT(*) FROM GenreLoops"));
            Assert.Equal(3, Gateway.ExecuteScalarCommand("SELECT COUNT(*) FROM Loops"));
        }
    }
}
