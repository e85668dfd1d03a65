// Stand-in for the RTools.Util StreamTokenizer (RTools library, not served by any package registry).
// Only the members PCTrans calls (TransformationParameters Proj4Parameters) are here: a character-class tokenizer that yields
// word, char and comment tokens, as used to read the proj4 "epsg" init file.
using System.IO;
using System.Text;

namespace RTools.Util
{
    /// <summary>
    /// A token read by the StreamTokenizer.
    /// </summary>
    public class Token
    {
        private readonly string _value;
        private readonly int _lineNumber;

        public Token(string value, int lineNumber)
        {
            _value = value;
            _lineNumber = lineNumber;
        }

        public string StringValue { get { return _value; } }

        public int LineNumber { get { return _lineNumber; } }

        /// <summary>
        /// A char token equals the char it holds; otherwise compares the text.
        /// </summary>
        public override bool Equals(object other)
        {
            if (other == null) return false;
            if (other is char) return this is CharToken && _value.Length == 1 && _value[0] == (char)other;
            if (other is string) return _value == (string)other;
            if (other is Token) return GetType() == other.GetType() && _value == ((Token)other)._value;
            return false;
        }

        public override int GetHashCode()
        {
            return _value == null ? 0 : _value.GetHashCode();
        }

        public override string ToString()
        {
            return _value;
        }
    }

    /// <summary>A run of word characters.</summary>
    public class WordToken : Token
    {
        public WordToken(string value, int lineNumber) : base(value, lineNumber) { }
    }

    /// <summary>A single ordinary character.</summary>
    public class CharToken : Token
    {
        public CharToken(char value, int lineNumber) : base(value.ToString(), lineNumber) { }
    }

    /// <summary>A comment: the comment char and the rest of the line.</summary>
    public class CommentToken : Token
    {
        public CommentToken(string value, int lineNumber) : base(value, lineNumber) { }
    }

    /// <summary>
    /// Character classes of the tokenizer. Letters are word chars, white space separates,
    /// everything else is an ordinary (single char) token until set otherwise.
    /// </summary>
    public class StreamTokenizerSettings
    {
        private const byte Ordinary = 0;
        private const byte Word = 1;
        private const byte White = 2;
        private const byte Comment = 3;
        private readonly byte[] _types = new byte[256];

        public bool GrabComments { get; set; }

        public StreamTokenizerSettings()
        {
            for (int c = 0; c < 256; c++)
            {
                if (char.IsLetter((char)c)) _types[c] = Word;
                else if (c <= ' ') _types[c] = White;
                else _types[c] = Ordinary;
            }
        }

        public void CommentChar(char c)
        {
            if (c < 256) _types[c] = Comment;
        }

        public void OrdinaryChars(char from, char to)
        {
            for (int c = from; c <= to && c < 256; c++) _types[c] = Ordinary;
        }

        public void WordChars(char from, char to)
        {
            for (int c = from; c <= to && c < 256; c++) _types[c] = Word;
        }

        internal bool IsWord(int c) { return c >= 256 ? char.IsLetterOrDigit((char)c) : _types[c] == Word; }
        internal bool IsWhite(int c) { return c < 256 && _types[c] == White; }
        internal bool IsComment(int c) { return c < 256 && _types[c] == Comment; }
    }

    /// <summary>
    /// Splits a text stream into word, char and comment tokens.
    /// </summary>
    public class StreamTokenizer
    {
        private readonly TextReader _reader;
        private readonly StreamTokenizerSettings _settings = new StreamTokenizerSettings();
        private int _line = 1;

        public StreamTokenizer(TextReader reader)
        {
            _reader = reader;
        }

        public StreamTokenizerSettings Settings { get { return _settings; } }

        /// <summary>
        /// Reads the next token; false at the end of the stream.
        /// </summary>
        public bool NextToken(ref Token token)
        {
            while (true)
            {
                int c = _reader.Read();
                if (c < 0)
                {
                    token = null;
                    return false;
                }
                if (c == '\n')
                {
                    _line++;
                    continue;
                }
                if (_settings.IsWhite(c))
                {
                    continue;
                }
                if (_settings.IsComment(c))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append((char)c);
                    while (_reader.Peek() >= 0 && _reader.Peek() != '\n' && _reader.Peek() != '\r')
                    {
                        sb.Append((char)_reader.Read());
                    }
                    if (_settings.GrabComments)
                    {
                        token = new CommentToken(sb.ToString(), _line);
                        return true;
                    }
                    continue;
                }
                if (_settings.IsWord(c))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append((char)c);
                    while (_reader.Peek() >= 0 && _settings.IsWord(_reader.Peek()))
                    {
                        sb.Append((char)_reader.Read());
                    }
                    token = new WordToken(sb.ToString(), _line);
                    return true;
                }
                token = new CharToken((char)c, _line);
                return true;
            }
        }
    }
}
