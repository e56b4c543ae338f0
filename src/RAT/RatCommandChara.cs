/*
 * Shows characters as clones of one original object under a parent, one clone per name, and places
 * each by its local x. charaObjects maps a name to its clone, and charaNames keeps the order of
 * first showing, which is the order Save writes and Load recreates them in. Hiding destroys the
 * clone, so a later show makes a fresh one. The sprite from Chara/ is set on the clone's first
 * Image when its load finishes.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Vnml;

namespace RAT
{
    #region RatCommandChara
    /// <summary>
    /// "Chara" command: shows a character (Resources/Chara/Name) as a clone of the original under
    /// the parent, named after it, or hides it.
    /// </summary>
    public class RatCommandChara : VnmlCommand
    {
        private GameObject original;
        private Transform parent;

        /// <summary>shown characters in showing order</summary>
        private List<string> charaNames = new List<string>();
        private Dictionary<string, GameObject> charaObjects = new Dictionary<string, GameObject>();

        private VnmlArgTypeString argName = new VnmlArgTypeString();
        private VnmlArgTypeFloat argX = new VnmlArgTypeFloat();
        private VnmlArgTypeKeyword argHide = new VnmlArgTypeKeyword();
        private VnmlArg[] args;

        public RatCommandChara(GameObject _original, Transform _parent)
        {
            args = new VnmlArg[]
            {
                new VnmlArg("Name", argName, false),
                new VnmlArg("X", argX, true),
                new VnmlArg("Hide", argHide, true)
            };
            original = _original;
            parent = _parent;
        }

        public override string GetCommandName()
        {
            return "Chara";
        }

        public override VnmlArg[] GetCommandArgs()
        {
            return args;
        }

        public override bool Invoke(VnmlPlayer _player)
        {
            // Hide is checked first, so X is ignored when hiding. Hiding a name that is not shown
            // does nothing.
            if (argHide.isOmit == false)
            {
                HideChara(argName.value);
                return true;
            }

            GameObject obj = ShowChara(_player, argName.value);
            // Without X the clone keeps its position: a character shown again stays where it was,
            // and a new clone keeps the position it got from the original.
            if (argX.isOmit == false)
                SetX(obj, argX.value);
            return true;
        }

        public override void Reset(VnmlPlayer _player)
        {
            foreach (GameObject obj in charaObjects.Values)
                UnityEngine.Object.Destroy(obj);
            charaObjects.Clear();
            charaNames.Clear();
        }

        public override bool Save(VnmlPlayer _player, BinaryWriter _writer)
        {
            _writer.Write(charaNames.Count);
            foreach (string name in charaNames)
            {
                _writer.Write(name);
                // Only the name and local x are written for each character. For example, two
                // characters write the count 2, then name, x, name, x.
                _writer.Write(charaObjects[name].transform.localPosition.x);
            }
            return true;
        }

        public override bool Load(VnmlPlayer _player, BinaryReader _reader, int _version)
        {
            // Reset destroys the current clones before the saved ones are recreated, so no clone
            // from before the load survives.
            Reset(_player);
            int count = _reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                string name = _reader.ReadString();
                float x = _reader.ReadSingle();
                SetX(ShowChara(_player, name), x);
            }
            return true;
        }

        private GameObject ShowChara(VnmlPlayer _player, string _name)
        {
            GameObject obj;
            if (!charaObjects.TryGetValue(_name, out obj))
            {
                obj = UnityEngine.Object.Instantiate(original, parent);
                obj.name = _name;
                charaObjects.Add(_name, obj);
                charaNames.Add(_name);
            }
            obj.SetActive(true);

            _player.ResourceLoad<Sprite>("Chara/" + _name, (Sprite _sprite) =>
            {
                // skip when it was hidden while loading
                if (charaObjects.ContainsKey(_name) && charaObjects[_name] == obj)
                    obj.GetComponentInChildren<Image>(true).sprite = _sprite;
            });
            return obj;
        }

        private void HideChara(string _name)
        {
            GameObject obj;
            if (!charaObjects.TryGetValue(_name, out obj))
                return;

            UnityEngine.Object.Destroy(obj);
            charaObjects.Remove(_name);
            charaNames.Remove(_name);
        }

        private static void SetX(GameObject _obj, float _x)
        {
            Vector3 position = _obj.transform.localPosition;
            position.x = _x;
            _obj.transform.localPosition = position;
        }
    }
    #endregion RatCommandChara
}
