/*
 * Runs the stacking game: a spawner holds one block on Joint, alternating its side at ±xOffset,
 * and a click releases it. When a block lands, TurtleBlock calls StartMovingUp, which raises the
 * spawner by that block's height and counts it. Once the spawner reaches its target, the next
 * block spawns after SpawnDelay. The block counter is the score and also selects which bracket's
 * pool new blocks come from.
 */
using System;
using System.Linq;
using Common;
using UnityEngine;
using Boo.Lang;
using Random = UnityEngine.Random;


namespace Turtle
{
	public class TurtleCharacter : AbstarctEnablingSigleton<TurtleCharacter>
	{
		public float xOffset = 3f;
		public float SpawnDelay = .3f;
		public TurtleBlockBracket[] Brackets;
        public Joint2D Joint;

        public float MoveUpSpeed = 2f;

        private bool _moveUp = false;
        private Vector2 _targetPos;
	    public Transform spawnPos;

	    public GameObject turtle;
		 Animator _animator;

	    private int _blockCounter = 0;
	    private List<TurtleBlockBracket> _sortedBrackets;

	    LineRenderer _line;
        void Start()
	    {
	        // The static landing flag outlives scene reloads, so it is cleared for each new game.
	        TurtleBlock.groundTouched = false;
	        _sortedBrackets=new List<TurtleBlockBracket>(Brackets);
	        // Brackets are ordered by ascending Rating so that chooseBlock can take the last one
	        // reached.
	        _sortedBrackets.Sort((left, right) => left.Rating - right.Rating);
            GameEventManager.Resume(gameObject);
	        _animator = GetComponentInChildren<Animator>();
	        SpawnBlock();
            _line = GetComponent<LineRenderer>();

	    }

	    private bool turn = false;

	    void Update()
	    {
	        if (GameEventManager.IsPaused)
	        {
	            return;
	        }
	        if(Joint.connectedBody!=null){
			_line.SetPosition(0, transform.position);
			_line.SetPosition(1, Joint.connectedBody.transform.position);
			// The turtle rides 0.75 units above the held block, and the line runs from the spawner
			// to that block.
			turtle.transform.position = Joint.connectedBody.transform.position + new Vector3(0, 0.75f, 0);
			}
		else{
			_line.SetPosition(0, transform.position);
			_line.SetPosition(1, transform.position);

		// With no held block, the turtle is placed 5 units above the spawner.
		turtle.transform.position= transform.position+ new Vector3(0, 5, 0);
		}
		
	        if (Input.GetMouseButtonDown(0) && Joint.connectedBody!=null)
	        {
	            ReleaseBlock();
	        }
	        if (_moveUp)
	        {
	            MoveUp();
	        }
	        GameUiManager.GetInstance().UpdateScoreText(GetRating());
	    }

	    private void ReleaseBlock()
	    {
	        var block = Joint.connectedBody;
	        Joint.connectedBody = null;
	        // The block was held with frozen rotation on the joint; releasing it lets it fall and
	        // tumble from rest.
	        block.freezeRotation = false;
            block.velocity = Vector2.zero;
        }

	    private void SpawnBlock()
	    {
	        var block = chooseBlock();
	        var spawnPos = new Vector3(xOffset, transform.position.y, transform.position.z);
	        // The first spawn goes to +xOffset, the next to -xOffset, and so on.
	        if (turn)
	        {
	            spawnPos.x = -spawnPos.x;
	        }
	        turn = !turn;
	        var blockInst = Instantiate(block, spawnPos, Quaternion.identity);
	        blockInst.transform.position = spawnPos;
	        var blockBody = blockInst.GetComponent<Rigidbody2D>();
	        blockBody.freezeRotation = true;
            Joint.connectedBody = blockBody;
	    }

	    private TurtleBlock chooseBlock()
	    {
	        // Picks the highest bracket whose Rating is at most the counter: ratings 0, 5 and 10
	        // with counter 7 choose 5. The first spawn needs a bracket rated 0 or less.
	        var blocks = _sortedBrackets.Last(bracket => bracket.Rating <= _blockCounter).BlockPull;

            var block = blocks[Random.Range(0, blocks.Length)];
            return block;
	    }

	    public  void MoveUp()
	    {
            transform.position = Vector2.MoveTowards(transform.position, _targetPos, MoveUpSpeed * Time.deltaTime);
	        if (transform.position.Equals(_targetPos))
	        {
	            _moveUp = false;
	            Invoke("SpawnBlock", SpawnDelay);
            }
	    }

	    public  void StartMovingUp(TurtleBlock block)
	    {
	        _moveUp = true;
	        // Rises by the block's scaled collider height, so size 1 at scale 0.5 lifts the
	        // spawner by 0.5.
	        _targetPos = transform.position + block.GetComponent<BoxCollider2D>().size.y*block.transform.localScale.y*Vector3.up;
	        _blockCounter++;

	    }

		public void OnGameOver()
		{
			if (_animator)
			{
				_animator.SetTrigger("onFail");
			}
			GameUiManager.GetInstance().OnGameOver(GetRating(), gameObject);
			var block = Joint.connectedBody;
	        if (block != null)
	        {
	            Destroy(block.gameObject);
	        }
	    }

	    private int GetRating()
	    {
	        return _blockCounter;
	    }

		[Serializable]
		public class TurtleBlockBracket
		{
			public int Rating;
			public TurtleBlock[] BlockPull;
		}
	}
}
