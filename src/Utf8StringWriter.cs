/*
 * A StringWriter that reports UTF-8, so the XML declaration written through it says utf-8.
 */
using System.IO;
using System.Text;

namespace ESharper {
	class Utf8StringWriter : StringWriter {
		public override Encoding Encoding {
			get { return Encoding.UTF8; }
		}
	}
}
