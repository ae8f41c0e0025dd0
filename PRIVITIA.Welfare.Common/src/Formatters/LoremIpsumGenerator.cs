/*
 * Builds placeholder Latin text once, at construction, and hands it back through ToString. The
 * constructor settles a count, either fixed or drawn at random between two bounds. One of three
 * generators then appends paragraphs, words or characters to a shared StringBuilder. Every
 * generator draws its source text from NextParagraph, which picks one entry at random from the
 * fixed paragraph table using the instance's Random. Because all the work happens in the
 * constructor, each instance holds one unchanging text, and new text needs a new instance.
 */
using System;
using System.Linq;
using System.Text;

namespace PRIVITIA.Welfare.Common.Formatters
{
    public class LoremIpsumGenerator
    {
        /// <summary>
        /// Accumulates all generated text. It is filled only during construction and read, trimmed,
        /// by ToString, so repeated ToString calls return the same string.
        /// </summary>
        private StringBuilder m_ipsumBuilder = new StringBuilder();
        /// <summary>
        /// Seeded from Environment.TickCount, so two instances created within the same tick draw
        /// the same sequence and produce identical text for identical arguments.
        /// </summary>
        private Random m_random = new Random(Environment.TickCount);

        /// <summary>
        /// Selects the unit the count measures: single characters, space-separated words, or whole
        /// paragraphs taken from the table.
        /// </summary>
        public enum Content
        {
            Chars,
            Words,
            Paragraphs
        }

        /// <summary>
        /// Source pool for every generator, indexed at random by NextParagraph. Every entry but the
        /// first ends with a trailing space, which GenerateChars trims off before counting.
        /// </summary>
        private string[] LoremIpsumParagraphs = 
        {
            "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Proin lectus mauris, volutpat vitae pharetra ac, sodales sed dolor. Aenean non nunc nec nibh tristique eleifend sit amet non arcu. Aliquam gravida sem vel libero vulputate nec facilisis lorem volutpat. Vivamus nibh dolor, mattis in commodo ornare, blandit vitae quam. Fusce pulvinar sapien quis quam placerat eu vulputate lectus volutpat. Nunc at condimentum nisl. Cras eget nulla eu elit luctus egestas. Pellentesque varius faucibus tristique. Maecenas sit amet euismod enim. Sed imperdiet imperdiet pretium. Sed imperdiet convallis rutrum. Sed bibendum blandit velit consectetur volutpat. Nullam in ligula at felis ultricies hendrerit sit amet et augue. Sed eget felis diam, eget pretium sapien.",
            "Aliquam vitae porta leo. Nulla porta sagittis lacus, eu commodo risus pulvinar at. Aliquam metus mauris, cursus ac rhoncus quis, mattis vitae orci. Nam eu augue est, at vestibulum libero. Fusce tempor, turpis nec feugiat porta, sapien lectus viverra lorem, quis blandit risus orci eu purus. Vivamus a tortor enim, at rutrum lorem. Sed blandit tellus eget felis lobortis congue. Curabitur augue tellus, ornare non interdum ac, cursus ut leo. Sed suscipit lectus leo. Suspendisse quis urna eget orci aliquam ultrices ut a turpis. ",
            "Praesent mi magna, euismod id sollicitudin at, venenatis at massa. Cras ac velit vitae ante feugiat porta quis id enim. Duis porttitor ornare lacus, a iaculis arcu vulputate eu. Proin elementum ultrices sem, ac laoreet dolor posuere at. Maecenas varius, eros tempor porttitor faucibus, quam lorem condimentum quam, fringilla vulputate urna ante ac neque. Pellentesque rutrum orci in mauris tempus consequat. Cras fermentum sagittis urna, eu hendrerit dolor congue vitae. Etiam auctor faucibus quam. Etiam justo orci, elementum venenatis congue quis, scelerisque eget nulla. Curabitur id elit turpis. Ut eu mattis mi. Proin quis quam nisi. Donec ac quam ut turpis tempus vestibulum sit amet et dolor. Proin fermentum, quam ac placerat facilisis, velit tortor gravida magna, a tempus ligula quam non eros. Quisque sed sem lacus. Aenean sollicitudin neque eget mi fringilla consequat. ",
            "Suspendisse malesuada justo non libero euismod tincidunt. Fusce rhoncus, velit quis ultricies feugiat, lectus lectus convallis sem, id condimentum urna mauris sed urna. Integer mattis sollicitudin aliquet. Suspendisse eget nisl a purus vehicula ultrices nec id odio. Mauris posuere nisi interdum dolor tempor eu auctor nisl vehicula. Fusce malesuada diam at diam porta pulvinar. Curabitur arcu ipsum, posuere eu luctus quis, mattis a lorem. Suspendisse nec nibh a dolor volutpat dapibus. Nulla sem enim, dictum eget gravida at, ornare vitae lacus. Pellentesque non pretium neque. Fusce viverra pellentesque eros, ac semper mi viverra ut. Quisque vestibulum arcu et dolor luctus tempor. Vivamus arcu est, mollis cursus vehicula facilisis, mollis sed tortor. Sed imperdiet porta nisl, adipiscing cursus eros egestas nec. Maecenas purus magna, posuere at egestas quis, adipiscing vestibulum quam. Praesent eget lectus nibh. Morbi mollis, augue eget consectetur pharetra, turpis massa accumsan nisl, ut mattis justo orci et nulla. ",
            "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Nunc vel nisi eu sem laoreet interdum sed vulputate nisi. In at eros est. Cras accumsan suscipit augue, varius volutpat ligula lobortis at. Suspendisse eget erat ac orci vehicula dictum vitae ut odio. Curabitur malesuada auctor lectus at vulputate. Praesent porttitor molestie sem a vehicula. Nunc hendrerit varius leo et venenatis. Etiam eu dolor lorem. Donec auctor, sapien vitae suscipit elementum, velit tellus porttitor sem, a volutpat purus nisi ut lorem. Etiam id arcu nec felis elementum gravida. ",
            "Pellentesque habitant morbi tristique senectus et netus et malesuada fames ac turpis egestas. Maecenas vulputate diam erat. Morbi quis laoreet ligula. Proin id massa orci. Ut pharetra lacinia nisl at porttitor. Mauris placerat tortor vel tortor egestas ullamcorper. Morbi lacinia lacus non nibh lacinia eu iaculis elit ultricies. Fusce non luctus orci. Vestibulum ante ipsum primis in faucibus orci luctus et ultrices posuere cubilia Curae; Pellentesque habitant morbi tristique senectus et netus et malesuada fames ac turpis egestas. Nullam hendrerit purus nec sapien facilisis vel tincidunt orci tincidunt. Cum sociis natoque penatibus et magnis dis parturient montes, nascetur ridiculus mus. In ipsum diam, aliquam non ornare non, mattis eu dolor. Aliquam et ligula purus. Nulla facilisi. Vivamus risus sapien, vulputate condimentum molestie vitae, auctor sit amet lectus. ",
            "Nullam sollicitudin felis lacus. Donec nibh mi, porttitor vulputate adipiscing a, facilisis sed magna. Fusce consectetur risus in diam suscipit vel iaculis enim convallis. In lorem felis, convallis vitae pharetra sed, auctor nec ligula. Etiam laoreet dapibus bibendum. Nullam non est ante, vel laoreet sapien. Pellentesque habitant morbi tristique senectus et netus et malesuada fames ac turpis egestas. Sed tellus lacus, elementum ac sodales ac, auctor quis lorem. Nunc rutrum tempus aliquam. Morbi eu arcu sed dui tincidunt egestas. ",
            "Vestibulum et orci et diam convallis aliquet non id felis. Curabitur libero velit, sagittis nec feugiat at, vestibulum fringilla enim. Nunc et pulvinar eros. Proin pharetra posuere eros et facilisis. In hac habitasse platea dictumst. Mauris justo ipsum, lacinia sed malesuada id, bibendum id dui. Nulla facilisi. Nunc imperdiet lacus dui, sit amet elementum tortor. Quisque vitae posuere odio. Integer egestas auctor placerat. Vivamus condimentum lobortis risus ac malesuada. Sed fringilla nunc eget ante vehicula ut vestibulum augue ornare. Quisque vitae dolor eget massa placerat dictum. Maecenas enim sapien, iaculis vel imperdiet vitae, pretium id ante. Praesent bibendum pretium ante, ac bibendum arcu volutpat quis. Vivamus porta malesuada erat, sit amet feugiat lorem vestibulum non. ",
            "Suspendisse potenti. Nam tristique, augue gravida ornare adipiscing, metus mi semper sapien, ut malesuada felis elit at nisi. Mauris cursus sapien et purus condimentum in pulvinar elit ultrices. Nulla dolor turpis, porta eget tincidunt convallis, mollis a mi. Donec molestie sodales dapibus. Vivamus erat sem, dapibus non rhoncus id, rhoncus sollicitudin orci. Donec bibendum vulputate sapien, in feugiat dolor eleifend sed. Morbi sed libero non mauris sollicitudin bibendum porta sit amet urna. Duis vulputate enim sed mauris dictum quis mollis enim pellentesque. Nulla porttitor condimentum neque, quis pellentesque dolor tincidunt non. Fusce sit amet iaculis nulla. Nam et dapibus diam. Maecenas aliquam libero non erat mollis porttitor. Aliquam sit amet leo elit. Mauris suscipit ultrices orci. Proin interdum posuere diam, vel congue leo pharetra vel. Integer cursus velit in dui ultricies tristique. Donec condimentum condimentum elementum. ",
            "Morbi fermentum, massa nec fringilla sagittis, leo tellus iaculis augue, in viverra turpis enim eu quam. In nibh justo, lobortis ut luctus consequat, ornare sit amet enim. Nullam feugiat neque eu tortor feugiat gravida. Suspendisse porta ultricies purus, quis tristique justo mollis eget. Suspendisse viverra commodo odio, non tincidunt enim ultrices vitae. Quisque lectus nibh, varius sit amet lacinia ut, luctus eget nibh. Suspendisse non ornare augue. Quisque ultricies facilisis nulla, sed imperdiet libero dignissim in. Etiam quis turpis vel orci faucibus auctor. Fusce eget venenatis ligula. Donec rutrum mi non orci tristique hendrerit. Praesent nibh quam, placerat sed ullamcorper et, adipiscing et est. ",
            "Maecenas ut sagittis mauris. Donec elementum malesuada magna nec mollis. Nunc ornare, eros sit amet elementum ultrices, orci lacus lacinia tellus, ac blandit tellus velit vel lectus. Donec cursus ullamcorper libero vel facilisis. Duis sit amet gravida magna. Etiam nec mi sed metus posuere tempus. Vestibulum vel imperdiet orci. Suspendisse ultrices leo non metus dignissim imperdiet. In hendrerit justo nec dui luctus fringilla. Suspendisse vel ligula eu odio volutpat fermentum. Fusce sed libero quis tortor porta viverra. Etiam tempor, quam semper sollicitudin tincidunt, sapien neque tincidunt erat, eu commodo sem neque in neque. Morbi volutpat arcu pellentesque purus vestibulum vel gravida urna volutpat. Nam fermentum porta massa et lacinia. Nam vulputate eleifend accumsan. Suspendisse potenti. ",
            "Ut lobortis semper est, vitae hendrerit ipsum molestie quis. Phasellus ante lorem, malesuada non luctus at, dictum nec lacus. Nullam varius eleifend elit a rhoncus. Phasellus volutpat magna at nibh posuere eleifend. Cras non neque metus. Quisque euismod dolor sit amet felis hendrerit ullamcorper. Mauris laoreet est mauris. Praesent molestie condimentum commodo. Praesent at volutpat nibh. Suspendisse tristique hendrerit tincidunt. Aliquam scelerisque dolor ultrices neque vestibulum placerat. Quisque libero libero, consequat et ullamcorper nec, faucibus a ante. Integer facilisis volutpat pretium. Phasellus eget dolor non odio consequat pellentesque eget eget neque. Aliquam id nisi magna. ",
            "Donec congue, nisi non dapibus venenatis, mi mauris mattis nisi, ut posuere velit dolor vel lorem. Suspendisse pretium aliquam viverra. Morbi a vehicula lorem. Aenean tincidunt, magna et tempus suscipit, odio lorem varius ante, non pellentesque leo leo volutpat ligula. Proin tortor diam, lacinia id adipiscing sed, convallis tempor augue. Aliquam erat volutpat. Quisque malesuada mi luctus neque congue rutrum. Pellentesque a dolor id mi porta mattis. Pellentesque ac nisi a nunc rutrum porttitor. Vestibulum vitae nulla eu neque dignissim mollis in et urna. Fusce aliquet pellentesque erat vitae imperdiet. ",
            "Aliquam congue nulla interdum quam porta sed tincidunt libero posuere. Ut non nulla sit amet nulla porta volutpat nec in metus. Nullam quis sollicitudin justo. Cras lorem urna, porta in lobortis ac, aliquam in sapien. Donec leo arcu, gravida in lacinia nec, elementum eget nibh. Quisque vehicula dictum nulla eget congue. Vestibulum ante ipsum primis in faucibus orci luctus et ultrices posuere cubilia Curae; Mauris sapien leo, rhoncus sit amet dignissim hendrerit, elementum sed metus. Pellentesque id urna et ligula tempus bibendum sit amet eu diam. Sed vehicula pharetra velit, vitae lacinia magna cursus a. Vivamus sed justo nisi, nec tempus erat. Nam tempor fermentum orci eget mattis. Nulla scelerisque laoreet sem vel malesuada. ",
            "Morbi a pharetra turpis. Donec consectetur neque non lacus consequat pellentesque. Nulla interdum dignissim est, nec scelerisque eros lacinia vitae. Curabitur volutpat lobortis vulputate. Maecenas vel mi eu erat consectetur interdum. Aliquam pretium semper nulla, eget porta est suscipit luctus. Proin pellentesque risus eget dui congue eget congue odio ultricies. Aenean porta eros eget lacus dapibus pulvinar. Nullam mauris lectus, feugiat ac elementum vel, rutrum nec nibh. Morbi ut velit est, quis vulputate nisl. "
        };

        /// <summary>
        /// Exact-count form: passing the same value as both bounds makes the main constructor skip
        /// the random draw.
        /// </summary>
        public LoremIpsumGenerator(Content contents, int count) : this (contents, count, count)
        { }
        /// <summary>
        /// Does all generation immediately, and both mincount and maxcount are inclusive. A
        /// resulting count of zero or below runs no loop in any generator, so ToString returns an
        /// empty string.
        /// </summary>
        public LoremIpsumGenerator(Content content, int mincount, int maxcount)
        {
            int count=0;
            if (mincount == maxcount)
            {
                count = mincount;
            }
            else
            {
                // Random.Next(n) returns 0 to n - 1, so adding mincount gives a value from
                // mincount to maxcount inclusive. For mincount 2 and maxcount 5, Next(4) yields 0
                // to 3 and count lands on 2 to 5. If mincount exceeds maxcount by two or more, the
                // argument is negative and Random.Next throws ArgumentOutOfRangeException.
                count = mincount + m_random.Next(maxcount - mincount + 1);
            }

            // Dispatches on the unit; each generator appends to m_ipsumBuilder and none of them
            // clears it first.
            switch (content)
            {
                case Content.Paragraphs:
                    this.GenerateParagraphs(count);
                    break;
                case Content.Words:
                    this.GenerateWords(count);
                    break;
                case Content.Chars:
                    this.GenerateChars(count);
                    break;
                // A value cast to Content outside the three named members generates nothing,
                // leaving the text empty.
                default:
                    break;
            }
        }

        /// <summary>
        /// Trim strips the space left after the last word and the line break after the last
        /// paragraph. Separators inside the text stay.
        /// </summary>
        public override string ToString()
        {
            return this.m_ipsumBuilder.ToString().Trim();
        }

        /// <summary>
        /// Appends count randomly chosen paragraphs, each followed by a line break. The same
        /// paragraph may be chosen more than once, including twice in a row.
        /// </summary>
        private void GenerateParagraphs(int count)
        {
            // Post-decrement tests the old value, so the body runs exactly count times: for count
            // 3 it runs at 3, 2 and 1 and stops at 0.
            while (count-- > 0)
            {
                this.m_ipsumBuilder.Append(this.NextParagraph);
                this.m_ipsumBuilder.AppendLine();
            }
        }

        /// <summary>
        /// Emits count words, each followed by a space. It reads one randomly chosen paragraph word
        /// by word and draws a new paragraph once the current one runs out. Words keep their
        /// punctuation, since the split is on spaces only.
        /// </summary>
        private void GenerateWords(int count)
        {
            string[] words = null;
            int i = 0;
            while (count-- > 0)
            {
                // A null array marks that the previous paragraph is used up, or that none has been
                // drawn yet. A fresh paragraph is then split and reading restarts at its first
                // word.
                if (words == null)
                {
                    words = this.NextParagraph.Split(new char[] { ' ' });
                    i = 0;
                }
                this.m_ipsumBuilder.Append(words[i++]);
                this.m_ipsumBuilder.Append(" ");
                // After the paragraph's last word, dropping the array forces the null branch on
                // the next pass. That branch resets i to 0, so the -1 is never used as an index.
                if (i >= words.Length)
                {
                    words = null;
                    i = -1;
                }
            }
        }

        /// <summary>
        /// Fills exactly count characters by joining trimmed paragraphs end to end with no
        /// separator and cutting the last one short. For count 1000 and a first paragraph of 700
        /// characters, all 700 are appended and count drops to 300. The next paragraph is then cut
        /// to its first 300 characters and count reaches 0.
        /// </summary>
        private void GenerateChars(int count)
        {
            while (count > 0)
            {
                // Trimming drops the trailing space that the entries carry, so that space does not
                // use up part of the character budget.
                var s = this.NextParagraph.Trim();
                if (s.Length > count)
                {
                    s = s.Substring(0, count);
                }

                this.m_ipsumBuilder.Append(s);
                // s is never empty here, because every trimmed entry has text and count is
                // positive inside the loop. Count therefore strictly decreases and the loop ends.
                count -= s.Length;
            }
        }

        /// <summary>
        /// Uniform pick over the whole table, since Next(Length) returns an index from 0 to Length
        /// - 1. Each read draws afresh, so two reads in one method give independent choices.
        /// </summary>
        private string NextParagraph
        {
            get { return LoremIpsumParagraphs[m_random.Next(LoremIpsumParagraphs.Length)]; }
        }
    }
}
