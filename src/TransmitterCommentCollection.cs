/*
 * Keeps comments as Comment elements with a Ctn attribute inside the XML container passed to Load.
 * The indexer adds, replaces or removes an element, then calls the save delegate, then raises the
 * matching event. The container is null until Load runs, so Load must come before any other use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Zennetia.Tdc
{
    public delegate void CommentChangedHandler(object sender, string ctn);

    /// <summary>
    /// The user's comment on each transmitter, by CTN, stored with the settings.
    /// </summary>
    public class TransmitterCommentCollection
    {
        private readonly Func<bool> save;
        private XElement container;

        public event CommentChangedHandler CommentAdded;
        public event CommentChangedHandler CommentChanged;
        public event CommentChangedHandler CommentDeleted;

        internal TransmitterCommentCollection(Func<bool> save)
        {
            this.save = save;
        }

        internal void Load(XElement newContainer)
        {
            container = newContainer;
        }

        /// <summary>
        /// The comment on the CTN, "" when it has none. Setting "" or null deletes it.
        /// </summary>
        public string this[string ctn]
        {
            get
            {
                XElement comment = Find(ctn);
                return comment == null ? string.Empty : comment.Value;
            }
            set
            {
                XElement comment = Find(ctn);
                // Setting null or empty removes the comment; if there is none, nothing is saved
                // and no event is raised.
                if (string.IsNullOrEmpty(value))
                {
                    if (comment != null)
                    {
                        comment.Remove();
                        // The change is saved before handlers are told.
                        save();
                        CommentDeleted?.Invoke(this, ctn);
                    }
                }
                else if (comment == null)
                {
                    container.Add(new XElement("Comment", new XAttribute("Ctn", ctn), value));
                    save();
                    CommentAdded?.Invoke(this, ctn);
                }
                else if (comment.Value != value)
                {
                    comment.Value = value;
                    save();
                    CommentChanged?.Invoke(this, ctn);
                }
            }
        }

        /// <summary>
        /// A copy of all comments by CTN.
        /// </summary>
        public Dictionary<string, string> ToDictionary()
        {
            // Two Comment elements with the same Ctn, or one without a Ctn, make ToDictionary
            // throw.
            return container.Elements("Comment").ToDictionary(comment => (string)comment.Attribute("Ctn"), comment => comment.Value);
        }

        private XElement Find(string ctn)
        {
            // The Ctn is matched ordinally and case-sensitively, and the first match is used.
            return container.Elements("Comment").FirstOrDefault(comment => (string)comment.Attribute("Ctn") == ctn);
        }
    }
}
