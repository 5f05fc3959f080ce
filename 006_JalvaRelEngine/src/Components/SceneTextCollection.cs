using System;
using System.Collections.Generic;

namespace JalvaRel.Engine.Components
{
    /// <summary>
    /// Scene texts by key.
    /// </summary>
    public class SceneTextCollection : Dictionary<string, SceneText>
    {
        public void ForEach(Action<KeyValuePair<string, SceneText>> action)
        {
            foreach (var item in this)
                action(item);
        }
    }
}
