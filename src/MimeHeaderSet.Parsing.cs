namespace ixletor.MessageView {
    internal partial class MimeHeaderSet {
        /// <summary>
        /// Takes one line of a header block. A line that starts with white space continues the
        /// field before it; any other line must be a "name: value" field, or it throws and is not
        /// taken. The first line taken gives the block's offset in the source.
        /// </summary>
        public void Add(MimeToken line) {
            if (!this.IsContinuation(line)) {
                new HeaderField(line.Text);
            }
            if (this.SourceOffset == -1) {
                this.SourceOffset = line.Position;
            }
            this.Parse(line);
        }

        /// <summary>
        /// A continuation line is unfolded into the field being read; any other line ends that
        /// field and starts the next. The sentinel ends the last field and marks the set parsed.
        /// A repeated name, such as Received, keeps its first value.
        /// </summary>
        public void Parse(MimeToken line) {
            if (this.IsContinuation(line)) {
                this.lineBuffer.Append(line.Text);
                return;
            }
            if (this.lineBuffer.Length > 0) {
                this.currentField = new HeaderField(this.lineBuffer.ToString());
                if (!this.Headers.Contains(this.currentField.Name)) {
                    this.Headers.AddHeader(this.currentField.Name, this.currentField.Value);
                }
                this.lineBuffer.Length = 0;
            }
            if (line.Text == null) {
                this.parsed = true;
                return;
            }
            this.lineBuffer.Append(line.Text);
        }

        private bool IsContinuation(MimeToken line) {
            return this.lineBuffer.Length > 0 && line.Text != null && line.Text.Length > 0 && char.IsWhiteSpace(line.Text[0]);
        }
    }
}
