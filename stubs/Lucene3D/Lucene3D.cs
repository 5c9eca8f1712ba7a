// Stand-in for the Lucene3D package (Lucene.Unity.Lucene3D, LuceneProgressEventArgs): documents are
// defined by fields, indexed on worker threads inside a coroutine and searched, all handed to
// Lucene.Net 4.8.
extern alias LuceneNet48;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LuceneNet48::Lucene.Net.Analysis;
using LuceneNet48::Lucene.Net.Analysis.Standard;
using LuceneNet48::Lucene.Net.Analysis.TokenAttributes;
using LuceneNet48::Lucene.Net.Documents;
using LuceneNet48::Lucene.Net.Index;
using LuceneNet48::Lucene.Net.Search;
using LuceneNet48::Lucene.Net.Util;
using Directory = LuceneNet48::Lucene.Net.Store.Directory;
using FSDirectory = LuceneNet48::Lucene.Net.Store.FSDirectory;

namespace Lucene.Unity
{
    public class LuceneProgressEventArgs : EventArgs
    {
        public LuceneProgressEventArgs(string title, int count, int total)
        {
            Title = title;
            Count = count;
            Total = total;
        }

        public string Title { get; }
        public int Count { get; }
        public int Total { get; }
    }

    public class Lucene3D
    {
        private const LuceneVersion Version = LuceneVersion.LUCENE_48;

        private readonly List<FieldDefinition> _fields = new List<FieldDefinition>();

        private sealed class FieldDefinition
        {
            public string Name;
            public Func<object, string> Getter;
            public IndexOptions Options;
        }

        public Lucene3D(string indexDirectoryPath)
        {
            IndexDirectoryPath = indexDirectoryPath;
        }

        public string IndexDirectoryPath { get; }

        public event EventHandler<LuceneProgressEventArgs> Progress;

        public void DefineIndexField<T>(string name, Func<T, string> getter, IndexOptions options)
        {
            _fields.RemoveAll(f => f.Name == name);
            _fields.Add(new FieldDefinition { Name = name, Getter = o => getter((T) o), Options = options });
        }

        /// <summary>
        /// Indexes the items on worker threads and reports "Indexing" progress once a frame, the last
        /// report having Count equal to Total.
        /// </summary>
        public IEnumerator IndexCoroutine<T>(List<T> items, int threads = 13)
        {
            var done = 0;
            Exception failure = null;
            var task = Task.Run(() =>
            {
                System.IO.Directory.CreateDirectory(IndexDirectoryPath);
                using (var directory = FSDirectory.Open(IndexDirectoryPath))
                using (var analyzer = new StandardAnalyzer(Version))
                using (var writer = new IndexWriter(directory, new IndexWriterConfig(Version, analyzer) { OpenMode = OpenMode.CREATE_OR_APPEND }))
                {
                    Parallel.ForEach(items, new ParallelOptions { MaxDegreeOfParallelism = Math.Max(1, threads) }, item =>
                    {
                        var document = ToDocument(item);
                        var key = _fields.FirstOrDefault(f => f.Options == IndexOptions.PrimaryKey);
                        if (key != null) writer.UpdateDocument(new Term(key.Name, key.Getter(item) ?? ""), document);
                        else writer.AddDocument(document);
                        Interlocked.Increment(ref done);
                    });
                    writer.Commit();
                }
            }).ContinueWith(t => failure = t.Exception?.GetBaseException());

            var reported = -1;
            while (!task.IsCompleted)
            {
                var count = Math.Min(Volatile.Read(ref done), items.Count - 1);
                if (count != reported && count >= 0)
                {
                    reported = count;
                    Progress?.Invoke(this, new LuceneProgressEventArgs("Indexing", count, items.Count));
                }
                yield return null;
            }

            if (failure != null) throw failure;
            Progress?.Invoke(this, new LuceneProgressEventArgs("Indexing", items.Count, items.Count));
        }

        private Document ToDocument(object item)
        {
            var document = new Document();
            foreach (var field in _fields)
            {
                var value = field.Getter(item) ?? "";
                switch (field.Options)
                {
                    case IndexOptions.PrimaryKey:
                        document.Add(new StringField(field.Name, value, Field.Store.YES));
                        break;
                    case IndexOptions.IndexTextAndStore:
                    case IndexOptions.IndexTermsAndStore:
                        document.Add(new TextField(field.Name, value, Field.Store.YES));
                        break;
                    case IndexOptions.IndexTerms:
                        document.Add(new TextField(field.Name, value, Field.Store.NO));
                        break;
                    case IndexOptions.StoreOnly:
                        document.Add(new StoredField(field.Name, value));
                        break;
                }
            }
            return document;
        }

        /// <summary>The terms that the index's analyzer makes of a text.</summary>
        public List<string> Tokenize(string text)
        {
            var terms = new List<string>();
            using (var analyzer = new StandardAnalyzer(Version))
            using (var stream = analyzer.GetTokenStream("", new StringReader(text ?? "")))
            {
                var term = stream.AddAttribute<ICharTermAttribute>();
                stream.Reset();
                while (stream.IncrementToken()) terms.Add(term.ToString());
                stream.End();
            }
            return terms;
        }

        /// <summary>
        /// Documents in which every term of the text starts a word of one of the fields (the last
        /// term as a prefix, the others whole), best first, as their stored fields.
        /// </summary>
        public List<Dictionary<string, string>> Search(string text, IEnumerable<string> fields, int maxResults = 100)
        {
            var results = new List<Dictionary<string, string>>();
            var terms = Tokenize(text);
            if (terms.Count == 0 || !System.IO.Directory.Exists(IndexDirectoryPath)) return results;
            var fieldList = fields.ToList();
            var query = new BooleanQuery();
            for (var i = 0; i < terms.Count; i++)
            {
                var any = new BooleanQuery();
                foreach (var field in fieldList)
                {
                    var t = new Term(field, terms[i]);
                    any.Add(i == terms.Count - 1 ? new PrefixQuery(t) : (Query) new TermQuery(t), Occur.SHOULD);
                }
                query.Add(any, Occur.MUST);
            }
            using (var directory = FSDirectory.Open(IndexDirectoryPath))
            {
                if (!DirectoryReader.IndexExists(directory)) return results;
                using (var reader = DirectoryReader.Open(directory))
                {
                    var searcher = new IndexSearcher(reader);
                    foreach (var hit in searcher.Search(query, maxResults).ScoreDocs)
                    {
                        var document = searcher.Doc(hit.Doc);
                        results.Add(document.Fields.ToDictionary(f => f.Name, f => f.GetStringValue()));
                    }
                }
            }
            return results;
        }
    }
}
