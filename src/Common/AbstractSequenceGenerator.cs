/*
 * Keeps a fixed-length chain of level segments. It starts from StartSeq, appends random prefabs,
 * and replaces the front segment with a new one at the end once the front is no longer visible.
 * Subclasses decide placement and visibility. The pool is chosen by how many segments have been
 * generated so far, so later segments come from higher brackets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Common {
    public abstract class AbstractSequenceGenerator : AbstarctEnablingSigleton<AbstractSequenceGenerator> {
        [Serializable]
        public class SeqPoolBracket {
            public int RatingFrom;
            public GameObject[] SeqPool;
        }

        public GameObject StartSeq;
        public SeqPoolBracket[] SeqPoolBrackets;
        protected LinkedList<GameObject> CurrentSeqs;
        public int SeqLength = 3;
        private int seqNum = 1;

        private List<SeqPoolBracket> _sortedBrackets;

        protected abstract Vector3 GetNewSequencePosition(GameObject lastSeq, GameObject newSeq);

        protected abstract bool IsSeqVisible(GameObject seq);

        private void Start() {
            _sortedBrackets = new List<SeqPoolBracket>(SeqPoolBrackets);
            // Ascending RatingFrom order lets getBracket take the last matching bracket.
            _sortedBrackets.Sort((left, right) => left.RatingFrom - right.RatingFrom);
            CurrentSeqs = new LinkedList<GameObject>();
            CurrentSeqs.AddLast(StartSeq);
            
            // The loop starts at 1 because StartSeq already fills the first slot, which leaves
            // SeqLength segments in total.
            for (int i = 1; i < SeqLength; i++) {
                GenerateSeq();
            }
        }

        private SeqPoolBracket getBracket() {
            var seqPoolBracket = 
                System.Linq.Enumerable.Last(_sortedBrackets, bracket => bracket.RatingFrom <= seqNum);
            return seqPoolBracket;
        }

        private void GenerateSeq() {
            var bracket = getBracket();
            GameObject[] seqPool = bracket.SeqPool;
            GameObject prefab = seqPool[UnityEngine.Random.Range(0, seqPool.Length)];
            InstantiateSeq(prefab);
            seqNum++;
        }

        private void InstantiateSeq(GameObject prefab) {
            // чекай позицию последнего сегмента до инстансинга
            var lastSeq = CurrentSeqs.Last.Value;
            // Spawning at the last segment's position lets GetNewSequencePosition measure the new
            // instance before it is moved.
            var newSeq = Instantiate(prefab, lastSeq.transform.position, Quaternion.identity);
            newSeq.transform.position = GetNewSequencePosition(lastSeq, newSeq);
            CurrentSeqs.AddLast(newSeq);
        }

        private void Update() {
            var firstSeq = CurrentSeqs.First.Value;
            if (IsSeqVisible(firstSeq)) {
                return;
            }

            CurrentSeqs.RemoveFirst();
            Destroy(firstSeq);
            GenerateSeq();
        }
    }
}
