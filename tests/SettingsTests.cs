/*
 * Tests the XML settings helpers and two small rectangle types. It covers what WriteElement writes
 * for each value type and how that text is read back. It also checks how B264Parameters saves its
 * fields under an optional of attribute, and the edge order that dsRect and NormRect take.
 */
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using DraleTix;
using Xunit;

namespace DraleTix.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ElementsAreWrittenAndReadBack()
        {
            StringBuilder xml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml))
            {
                writer.WriteStartElement("settings");
                Utilities.WriteElement(writer, "d", 1.5);
                Utilities.WriteElement(writer, "f", 2.5f);
                Utilities.WriteElement(writer, "i", 3);
                Utilities.WriteElement(writer, "b", true);
                Utilities.WriteElement(writer, "tab", new[] { 4, 5 });
                // An empty array and a null string write no element at all, which is why neither
                // appears in the expected text.
                Utilities.WriteElement(writer, "empty", new int[0]);
                Utilities.WriteElement(writer, "none", (string)null);
                Utilities.WriteElement(writer, "s", "text");
                // The expected text has int arrays separated by spaces and a Rectangle as X; Y;
                // Width; Height.
                Utilities.WriteElement(writer, "r", new Rectangle(1, 2, 3, 4));
                writer.WriteEndElement();
            }
            Assert.EndsWith("<settings><d>1.5</d><f>2.5</f><i>3</i><b>true</b><tab>4 5</tab><s>text</s><r>1; 2; 3; 4</r></settings>", xml.ToString());

            using (XmlReader reader = XmlReader.Create(new StringReader(xml.ToString())))
            {
                reader.ReadToFollowing("d");
                // After ReadToFollowing lands on d, four skips pass d, f, i and b. Only s lies
                // between tab and r, because the empty elements were never written.
                for (int i = 0; i < 4; i++)
                    Utilities.SkipElement(reader);
                Assert.Equal(new[] { 4, 5 }, Utilities.ReadElementIntTab(reader));
                Utilities.SkipElement(reader);
                Assert.Equal(new Rectangle(1, 2, 3, 4), Utilities.ReadElementRectangle(reader));
            }
        }

        [Fact]
        public void B264ParametersAreSavedByName()
        {
            StringBuilder xml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml))
            {
                writer.WriteStartElement("root");
                // A name adds an of attribute to the element. The preset constructor is expected
                // to give highLevelControlWithPreset true, bit rate 5000000, CONSTQP, QP 28, GOP
                // length -1 and no B frames.
                new B264Parameters(1, NvCodec.HEVC, EncoderPreset.LowLatencyHQ).Save(writer, "cam1");
                // Null leaves the attribute off; the remaining arguments appear as BitRate,
                // RcMode, QP, GopLength and NumB.
                new B264Parameters(2, NvCodec.H264, 800, RateControlMode._2_PASS_VBR, 20, 2, 3).Save(writer, null);
                writer.WriteEndElement();
            }
            string text = xml.ToString();
            Assert.Contains("<B264Parameters of=\"cam1\"><DeviceId>1</DeviceId>", text);
            Assert.Contains("<Codec>HEVC</Codec><EncoderPreset>LowLatencyHQ</EncoderPreset>", text);
            Assert.Contains("<highLevelControlWithPreset>true</highLevelControlWithPreset>", text);
            Assert.Contains("<BitRate>5000000</BitRate><RcMode>CONSTQP</RcMode><QP>28</QP><GopLength>-1</GopLength><NumB>0</NumB>", text);
            Assert.Contains("<B264Parameters><DeviceId>2</DeviceId>", text);
            Assert.Contains("<BitRate>800</BitRate><RcMode>_2_PASS_VBR</RcMode><QP>20</QP><GopLength>2</GopLength><NumB>3</NumB>", text);
        }

        [Fact]
        public void RectangleRoundTripsThroughDsRect()
        {
            Rectangle rectangle = new Rectangle(10, 20, 30, 40);
            dsRect ds = new dsRect();
            dsRect.Copy(ds, ref rectangle);
            Rectangle back = new Rectangle();
            dsRect.Copy(ref back, ds);
            Assert.Equal(rectangle, back);

            // These four values are top, left, bottom and right, so the rectangle is x 2, y 1,
            // width 22 - 2 = 20 and height 11 - 1 = 10.
            dsRect.Copy(ds, 1, 2, 11, 22);
            dsRect.Copy(ref back, ds);
            Assert.Equal(new Rectangle(2, 1, 20, 10), back);
        }

        [Fact]
        public void NormRectIsSetAndCopied()
        {
            NormRect set = new NormRect();
            set.Set(1, 2, 3, 4);
            NormRect copied = new NormRect();
            NormRect.Copy(copied, 1, 2, 3, 4);
            // Set and Copy take the edges in the same top, left, bottom, right order.
            Assert.Equal("top: 1 left: 2 bottom: 3 right: 4", set.ToString());
            Assert.Equal(set.ToString(), copied.ToString());
        }
    }
}
