/*
 * Renders a bound collection of ChatMessage items as paragraphs in a read-only, selectable rich
 * text box, keeping one paragraph per message in step with the collection. Setting MessagesSource
 * subscribes to the collection's change events. Appends and removals at known indexes edit the
 * document in place, while replacements, moves, resets and mid-list inserts rebuild it from the
 * list. Each paragraph is built from the segments the chat converter produces, with colours and
 * spacing read from the settings at build time. Auto-scroll follows new output only when settings
 * allow it, nothing is selected and, if configured, the view was already at the bottom.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Portal.State;

namespace Portal.UI
{
    /// <summary>
    /// Scrollback renderer. Hosts a long-lived FlowDocument, binds to a collection of
    /// ChatMessage via MessagesSource, and appends paragraphs incrementally as new
    /// messages arrive.
    /// </summary>
    public sealed class TerminalView : RichTextBox
    {
        /// <summary>
        /// Every new value, including null, goes through OnMessagesSourceChanged, which rewires
        /// events and rebuilds the document.
        /// </summary>
        public static readonly DependencyProperty MessagesSourceProperty =
            DependencyProperty.Register(
                nameof(MessagesSource),
                typeof(IEnumerable),
                typeof(TerminalView),
                new PropertyMetadata(null, OnMessagesSourceChanged));

        public IEnumerable? MessagesSource
        {
            get => (IEnumerable?)GetValue(MessagesSourceProperty);
            set => SetValue(MessagesSourceProperty, value);
        }

        /// <summary>
        /// Holds the paragraphs in the same order they were added to Document.Blocks, so a
        /// collection index can be used to find the block to remove.
        /// </summary>
        private readonly List<Paragraph> _paragraphs;
        private readonly ChatMessageToSegmentsConverter _converter;
        /// <summary>
        /// Kept so the handler can be unsubscribed when the source changes, and so posted events
        /// from an old source can be recognised.
        /// </summary>
        private INotifyCollectionChanged? _observable;
        /// <summary>
        /// Rebuild enumerates only this list, so a source that is not an IList renders an empty
        /// document.
        /// </summary>
        private IList? _list;
        /// <summary>
        /// Set while Rebuild runs so change events raised during it are ignored, since the rebuild
        /// reads the whole list anyway.
        /// </summary>
        private bool _rebuilding;

        public TerminalView()
        {
            _paragraphs = new List<Paragraph>();
            _converter = new ChatMessageToSegmentsConverter();

            IsReadOnly = true;
            IsReadOnlyCaretVisible = false;
            IsUndoEnabled = false;
            AcceptsReturn = false;
            AcceptsTab = false;
            BorderThickness = new Thickness(0);
            Background = Brushes.Transparent;
            Padding = new Thickness(0);
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            // The scroll bar is hidden but the content still scrolls; the offset is driven by
            // ScrollToEnd and user input.
            VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            IsDocumentEnabled = true;
            IsTabStop = true;

            // Selection highlight for copying
            SelectionBrush = new SolidColorBrush(Color.FromArgb(0x99, 0x50, 0xD9, 0xEA));
            // Opacity is applied on top of the brush's own alpha, softening the highlight further.
            SelectionOpacity = 0.65;

            // Initialize the document
            Document = new FlowDocument
            {
                PagePadding = new Thickness(0),
                Background = Brushes.Transparent,
                TextAlignment = TextAlignment.Left
            };

            // Set up context menu for copy/select all
            ContextMenu = BuildContextMenu();

            // Ensure proper appearance
            Loaded += (_, _) =>
            {
                // Font settings may have been assigned before the control loaded, so they are
                // copied to the document here.
                ApplyDocumentAppearance();
                if (ShouldFollow())
                {
                    ScrollToEndAfterLayout();
                }
            };
        }

        /// <summary>
        /// CommandTarget points at this control because the menu opens in a separate popup and
        /// would otherwise route the commands elsewhere.
        /// </summary>
        private ContextMenu BuildContextMenu()
        {
            var copyItem = new MenuItem
            {
                Header = "Copy",
                Command = ApplicationCommands.Copy,
                CommandTarget = this
            };

            var selectAllItem = new MenuItem
            {
                Header = "Select All",
                Command = ApplicationCommands.SelectAll,
                CommandTarget = this
            };

            var contextMenu = new ContextMenu();
            contextMenu.Items.Add(copyItem);
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(selectAllItem);

            return contextMenu;
        }

        private static void OnMessagesSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TerminalView)d).AttachSource(e.NewValue as IEnumerable);
        }

        /// <summary>
        /// Attaches the given message source. Subscribes to CollectionChanged so new lines
        /// append a single paragraph without rebuilding the document. Replaces the source
        /// wholesale by rebuilding all paragraphs once.
        /// </summary>
        private void AttachSource(IEnumerable? source)
        {
            // The old source is unsubscribed first so it can no longer add or remove paragraphs
            // once replaced.
            if (_observable != null)
            {
                _observable.CollectionChanged -= OnCollectionChanged;
                _observable = null;
            }

            _list = source as IList;
            _observable = source as INotifyCollectionChanged;

            if (_observable != null)
            {
                _observable.CollectionChanged += OnCollectionChanged;
            }

            Rebuild();
        }

        private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Collection events raised off the UI thread are re-posted to the dispatcher, because
            // FlowDocument blocks may only be touched on the thread that owns them. A posted event
            // of a source replaced meanwhile is dropped, since Rebuild read the new one.
            if (!Dispatcher.CheckAccess())
            {
                // The handler re-enters itself on the UI thread, where the CheckAccess test passes
                // and normal handling runs.
                Dispatcher.BeginInvoke(new Action(() => { if (ReferenceEquals(sender, _observable)) OnCollectionChanged(sender, e); }));
                return;
            }

            if (_rebuilding)
                return;

            // Add or Remove events without item lists fall through the switch and change nothing.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add when e.NewItems != null:
                    AppendNewItems(e.NewItems, e.NewStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Remove when e.OldItems != null:
                    RemoveItems(e.OldStartingIndex, e.OldItems.Count);
                    break;

                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                    Rebuild();
                    break;
            }
        }

        private void AppendNewItems(IList newItems, int startIndex)
        {
            // Items inserted before the end need a full rebuild to preserve order.
            // Otherwise we can simply append paragraphs in order.
            if (startIndex < 0 || startIndex >= _paragraphs.Count)
            {
                // Append at end — normal scenario
                var wasAtBottom = ShouldFollow();

                foreach (var item in newItems)
                {
                    // Items that are not ChatMessage get no paragraph.
                    if (item is not ChatMessage message)
                        continue;

                    var paragraph = BuildParagraph(message);
                    _paragraphs.Add(paragraph);
                    Document.Blocks.Add(paragraph);
                }

                if (wasAtBottom)
                {
                    ScrollToEndAfterLayout();
                }
            }
            else
            {
                // Insert somewhere in the middle — fall back to a full rebuild.
                Rebuild();
            }
        }

        private void RemoveItems(int startIndex, int count)
        {
            // Unknown positions or counts cannot be mapped onto the paragraph list, so the
            // document is rebuilt from the list instead.
            if (startIndex < 0 || count <= 0 || startIndex >= _paragraphs.Count)
            {
                Rebuild();
                return;
            }

            var wasAtBottom = ShouldFollow();

            // Removing at the same index each pass works because later paragraphs shift down;
            // removing 2 at index 3 from 10 takes the old items 3 and 4 and leaves 8. The second
            // test stops early if fewer paragraphs remain.
            for (var i = 0; i < count && startIndex < _paragraphs.Count; i++)
            {
                var paragraph = _paragraphs[startIndex];
                Document.Blocks.Remove(paragraph);
                _paragraphs.RemoveAt(startIndex);
            }

            if (wasAtBottom)
            {
                ScrollToEndAfterLayout();
            }
        }

        /// <summary>
        /// Both the block collection and the paragraph list are cleared and refilled together so
        /// they stay in the same order.
        /// </summary>
        private void Rebuild()
        {
            _rebuilding = true;
            try
            {
                Document.Blocks.Clear();
                _paragraphs.Clear();

                if (_list != null)
                {
                    foreach (var item in _list)
                    {
                        if (item is not ChatMessage message)
                            continue;

                        var paragraph = BuildParagraph(message);
                        _paragraphs.Add(paragraph);
                        Document.Blocks.Add(paragraph);
                    }
                }
            }
            finally
            {
                // Reset in finally so a failure while building paragraphs does not leave later
                // change events ignored.
                _rebuilding = false;
            }

            ApplyDocumentAppearance();
        }

        /// <summary>
        /// Paragraphs capture colours and spacing when built, so callers use this after changing
        /// settings to repaint existing lines.
        /// </summary>
        public void RefreshAll()
        {
            Rebuild();
        }

        private Paragraph BuildParagraph(ChatMessage message)
        {
            var paragraph = new Paragraph
            {
                Margin = new Thickness(0),
                TextAlignment = TextAlignment.Left,
                Foreground = TerminalColorConfiguration.LineBrush(message.Channel, message.IsError)
            };

            var settings = PortalSettings.Current;
            if (settings.TerminalLineSpacing > 0)
            {
                // Computed from the control's current FontSize; for size 14 and spacing 4 the line
                // height is 14 × 1.2 + 4 = 20.8. Zero or negative spacing leaves the default line
                // height.
                paragraph.LineHeight = FontSize * 1.2 + settings.TerminalLineSpacing;
            }

            // If the converter does not return segments, the message still gets an empty paragraph
            // so the collection and document keep the same count.
            var segments = _converter.Convert(message, typeof(IEnumerable<TerminalSegment>), null, System.Globalization.CultureInfo.CurrentCulture) as IEnumerable<TerminalSegment>;
            if (segments == null)
                return paragraph;

            foreach (var segment in segments)
            {
                AppendText(paragraph, segment);
            }

            return paragraph;
        }

        private static void AppendText(Paragraph paragraph, TerminalSegment segment)
        {
            if (string.IsNullOrEmpty(segment.Text))
            {
                return;
            }

            // Line endings are normalised so CRLF, lone CR and LF all split the same way;
            // "a\r\nb\rc" gives the pieces a, b and c.
            var lines = segment.Text
                .Replace("\r\n", "\n", StringComparison.Ordinal)
                .Replace('\r', '\n')
                .Split('\n');

            for (var index = 0; index < lines.Length; index++)
            {
                // A break goes before every piece after the first, so "x\n\ny" yields x, two
                // breaks, y, and a trailing newline ends the text with a break.
                if (index > 0)
                {
                    paragraph.Inlines.Add(new LineBreak());
                }

                if (lines[index].Length == 0)
                {
                    continue;
                }

                var run = new Run(lines[index]);

                // Apply color from segment — resolves through the color contract with user settings
                var resolvedBrush = segment.BrushOverride ?? TerminalPalette.For(segment.Color);
                if (resolvedBrush != null)
                {
                    run.Foreground = resolvedBrush;
                }

                if (segment.Background is not null)
                {
                    run.Background = segment.Background;
                }

                if (segment.Bold)
                {
                    run.FontWeight = FontWeights.Bold;
                }

                if (segment.Italic)
                {
                    run.FontStyle = FontStyles.Italic;
                }

                if (segment.Underline || segment.Strikethrough)
                {
                    var thickness = 1.0;
                    // Decorations are drawn in the run's text colour, with Gainsboro when no brush
                    // resolved. Freezing the pen and collection makes them immutable and cheaper
                    // to render.
                    var pen = new Pen(resolvedBrush ?? Brushes.Gainsboro, thickness);
                    pen.Freeze();

                    var decorations = new TextDecorationCollection();
                    if (segment.Underline)
                    {
                        decorations.Add(new TextDecoration
                        {
                            Location = TextDecorationLocation.Underline,
                            Pen = pen
                        });
                    }

                    if (segment.Strikethrough)
                    {
                        decorations.Add(new TextDecoration
                        {
                            Location = TextDecorationLocation.Strikethrough,
                            Pen = pen
                        });
                    }

                    decorations.Freeze();
                    run.TextDecorations = decorations;
                }

                paragraph.Inlines.Add(run);
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Changes to these four properties are copied to the document so text already shown
            // follows the control's font and colour.
            if (e.Property == FontFamilyProperty || e.Property == FontSizeProperty ||
                e.Property == FontWeightProperty || e.Property == ForegroundProperty)
            {
                ApplyDocumentAppearance();
            }
        }

        private void ApplyDocumentAppearance()
        {
            if (Document == null)
                return;

            Document.Background = Brushes.Transparent;
            Document.FontFamily = FontFamily;
            Document.FontSize = FontSize;
            Document.FontWeight = FontWeight;
            Document.Foreground = Foreground;
        }

        public bool IsAtBottom
        {
            // True when the content fits in the viewport (0.5 tolerance) or the offset is within 2
            // of its maximum; with extent 1000 and viewport 300 that means an offset of 698 or
            // more.
            get => ExtentHeight <= ViewportHeight + 0.5 || VerticalOffset >= ExtentHeight - ViewportHeight - 2;
        }

        /// <summary>
        /// Checks run in order: an active selection or disabled auto-scroll stops following;
        /// otherwise it follows always, or only at the bottom when pause-on-review is set.
        /// </summary>
        private bool ShouldFollow()
        {
            // Never auto-scroll when text is selected — the user is copying
            if (!Selection.IsEmpty)
                return false;

            var settings = PortalSettings.Current;
            if (!settings.AutoScrollTerminal)
                return false;

            // If the user has scrolled up, stop following unless they scroll back to bottom.
            return !settings.PauseAutoScrollOnReview || IsAtBottom;
        }

        /// <summary>
        /// Lets outside callers request a follow-scroll under the same rules used when lines are
        /// added.
        /// </summary>
        public void ScrollToEndIfFollowing()
        {
            if (ShouldFollow())
            {
                ScrollToEndAfterLayout();
            }
        }

        private void ScrollToEndAfterLayout()
        {
            // Background priority runs after layout, so the extent already includes the new
            // paragraphs. Selection and the auto-scroll setting are checked again because either
            // may change before this runs; the bottom check is not repeated.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    // Never auto-scroll when text is selected
                    if (Selection.IsEmpty && PortalSettings.Current.AutoScrollTerminal)
                    {
                        ScrollToEnd();
                    }
                }
                catch
                {
                    // The control can be disposed between posting the request and execution.
                }
            }));
        }
    }
}
