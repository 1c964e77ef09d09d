/*
 * Keeps the ruby score and the checkpoint. Collected ruby items go into a set, a save copies that
 * set, and a knock-out restores the copy and resets the chapter. Triggers go to Chapter and field
 * music goes to SoundManager. Start counts the scene's rubies and starts the spawn field's theme.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Effects;
using UnityEngine;

namespace Assets.Scripts.Logic
{
    public class Core : MonoBehaviour
    {
        public RubyEffect RubyEffect;

        [HideInInspector] public bool GoldAchieved;
        [HideInInspector] public bool SilverAchieved;

        private int _numberOfRubies;
        private HashSet<Item> _rubies = new HashSet<Item>();
        private HashSet<Item> _savedRubies = new HashSet<Item>();

        #region singleton

        private static Core _instance;

        public static Core Instance
        {
            get
            {
                if (_instance != null) return _instance;
                // Falls back to a Core found in the scene, or else to a new object, and renames
                // whichever is used.
                var instance = FindObjectOfType<Core>() ?? new GameObject().AddComponent<Core>();
                if (_instance == null) _instance = instance;
                _instance.gameObject.name = typeof (Core).Name + "(Singleton)";
                return _instance;
            }
        }

        #endregion

        public void Fire(int triggerId)
        {
            Chapter.Instance.Fire(triggerId);
        }

        public void EnterGameField(GameField gameField)
        {
            SoundManager.Instance.Play(gameField.MainThemeName);
        }

        public void Collected(Item item)
        {
            item.gameObject.SetActive(false);
            // The item is hidden in every case; only a ruby item not yet in the set goes on, so
            // collecting the same one twice counts once.
            if (!item.HasARuby || !_rubies.Add(item)) return;

            var count = _rubies.Count;
            var rubyEffect = Instantiate(RubyEffect);
            rubyEffect.transform.position = item.transform.position;
            // Taken now, so the counter shows this ruby's number when its effect reports
            // collection.
            rubyEffect.Collected += () => RubyCounter.Instance.Count = count;
            rubyEffect.gameObject.SetActive(true);

            // Whenever the set reaches one ruby, trigger -1000 fires.
            if (count == 1) Fire(-1000);
        }

        public void SaveAndSetSpawnPoint(GameFieldCell cell, Snake.Directions direction)
        {
            Destroy(FindObjectOfType<SpawnPoint>());
            cell.gameObject.AddComponent<SpawnPoint>().StartDirection = direction;
            _savedRubies = new HashSet<Item>(_rubies);
        }

        public void SnakeIsKo()
        {
            // Rubies collected since the last save leave the set again.
            _rubies = new HashSet<Item>(_savedRubies);
            RubyCounter.Instance.Count = _rubies.Count;
            Chapter.Instance.Reset();
        }

        public void GameFinished()
        {
            // An integer test for "at least half": with Game's two rubies, one gives 2 >= 2 for
            // silver, and both give gold.
            GoldAchieved = _rubies.Count == _numberOfRubies;
            SilverAchieved = _rubies.Count * 2 >= _numberOfRubies;
        }

        private void Start()
        {
            // Counted once, at Start; the next line needs a SpawnPoint on a GameFieldCell.
            _numberOfRubies = FindObjectsOfType<Item>().Count(item => item.HasARuby);
            Chapter.Instance.HaveFun();
            EnterGameField(FindObjectOfType<SpawnPoint>().GetComponent<GameFieldCell>().GameField);
        }
    }
}
