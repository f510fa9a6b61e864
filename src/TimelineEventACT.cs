/*
 * Moves a named, already spawned actor through a queue of places, then plays its emotes and shows
 * a speech bubble with text or an image, finishing on a timer or when the bubble closes. Init
 * stores the queues and parses the text modifier. Play resolves the actor and starts Act, whose
 * recursive Move takes one target per hop and calls HandleSit and PlayEmotes once the queue is
 * empty. Update then drives the bubble and the finish from _timer, _emotesDuration and _duration.
 * Skip bypasses the walk: it puts the actor at the last queued target and plays one emote at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TimelineEventACT : TimelineEvent
{
    public Queue<string> Emotes { get { return _emotes; } }

    /// <summary>
    /// One stop on the route. It is either a raw position mapped through the StoryGrid or, when
    /// pathTarget is set, a path node that the actor reaches with a PathWalker and that may hold a
    /// seat.
    /// </summary>
    public struct ActTarget
    {
        public Vector3 position;
        public PathTarget pathTarget;

        public ActTarget(Vector3 pos = new Vector3(), PathTarget pt = null)
        {
            position = pos;
            pathTarget = pt;
        }
    }

    protected string _actorName;
    /// <summary>
    /// Move consumes this queue front to back and Skip drains it, so it is empty after either one
    /// runs.
    /// </summary>
    protected Queue<ActTarget> _places;
    string _text;
    /// <summary>
    /// Move reads one entry per place, but only when _globalMovemenetAnimation is empty.
    /// </summary>
    Queue<string> _movementAnimations;
    string _globalMovemenetAnimation;
    Queue<string> _emotes;
    /// <summary>
    /// A negative value means the length of the emote sequence is used instead; see PlayEmotes.
    /// </summary>
    float _duration;
    bool _autoCloseBubble;

    protected GameObject _actorGameObject;
    public GameObject Actor { get { return _actorGameObject; } }
    Actor _actor;
    /// <summary>
    /// PlayEmotes sets this through PlaySequence; Update waits this long before it shows the
    /// bubble.
    /// </summary>
    float _emotesDuration;
    /// <summary>
    /// Seconds since the emotes started, advanced at the end of each Update.
    /// </summary>
    float _timer;
    bool _animationsStarted;
    bool _animationsFinished;
    bool _hasText;
    bool _hasVisuals;
    string _currentMovementAnimation;
    string _textModifier;
    Dictionary<string, string> _textParams;

    Vector3 _currentTargetPosition;
    bool _stayAtPosition;
    Bubble _bubble;
    /// <summary>
    /// The target of the latest hop. HandleSit and GridTransformPosition read it, so Move and Skip
    /// assign it before they call them.
    /// </summary>
    ActTarget _currentActTarget;

    /// <summary>
    /// An empty actor name is logged and the call returns with every other field left unset. An
    /// empty places queue means the actor stays where it is, and an empty text means no text
    /// bubble. The parsed modifier parameters are kept for DisplayBubble and Update.
    /// </summary>
    public void Init(string actorName, Queue<ActTarget> places, string text, Queue<string> emotes, float duration, Queue<string> movementAnimations, string globalMovementAnimation, string textModifier)
    {
        if (actorName == "")
        {
            M.DM.LogTimelineError("Actor name for ACT event cannot be empty", _actorName);
            return;
        }
        _actorName = actorName;
        _movementAnimations = movementAnimations;
        _globalMovemenetAnimation = globalMovementAnimation;
        _places = places;
        _text = text;
        _emotes = emotes;
        _duration = duration;
        _textModifier = textModifier;
        _stayAtPosition = _places.Count == 0;
        _hasText = _text != "";

        _textParams = C.GetTimelineParams(_textModifier, "");
        // A vsl entry names a speech image, which Update shows in place of the text.
        _hasVisuals = _textParams.ContainsKey("vsl");
    }

    /// <summary>
    /// Looks the actor up by name in M.LM.spawnedActors. A missing entry, or a GameObject without
    /// an Actor component, is logged and Play returns before Act.
    /// </summary>
    public override void Play()
    {
        base.Play();
        if (M.LM.spawnedActors.ContainsKey(_actorName))
        {
            _actorGameObject = M.LM.spawnedActors[_actorName];
        }
        else
        {
            M.DM.LogTimelineError("Actor not spawned", _actorName);
        }

        if (_actorGameObject == null)
        {
            M.DM.LogTimelineError("Actor is not in the scene", _actorName);
            return;
        }

        _actor = _actorGameObject.GetComponent<Actor>();

        if (_actor == null)
        {
            M.DM.LogTimelineError("Actor hasn't actor component", _actorName);
            _actorGameObject = null;
            return;
        }
        if (_actorGameObject != null)
        {
            Act();
        }
        else
        {
            Finish();
        }
    }

    /// <summary>
    /// Checks spawnedActors for the key, so an actor that was never spawned is logged here, as in
    /// Play.
    /// </summary>
    public override void Skip()
    {
        started = true;
        if (M.LM.spawnedActors.ContainsKey(_actorName))
        {
            _actorGameObject = M.LM.spawnedActors[_actorName];
        }
        else
        {
            M.DM.LogTimelineError("Actor not spawned", _actorName);
        }
        if (_actorGameObject == null)
        {
            M.DM.LogTimelineError("Actor is not in the scene", _actorName);
            return;
        }
        _actor = _actorGameObject.GetComponent<Actor>();
        if (_actor == null)
        {
            M.DM.LogTimelineError("Actor hasn't actor component", _actorName);
            _actorGameObject = null;
            return;
        }

        Vector3 position = Vector3.zero;

        // Only the last queued target matters here. The loop drains the queue, so places A, B, C
        // leave C in _currentActTarget and the actor jumps straight there.
        if (!_stayAtPosition)
        {
            while (_places.Count > 0)
            {
                _currentActTarget = _places.Dequeue();
            }

            var walker = C.GetEnabledComponent<PathWalker>(_actorGameObject);
            // A path target pins the walker's nodes to that node and adds a PathWalker if none is
            // enabled. A plain position instead clears the nodes of any walker and uses the
            // grid-mapped position.
            if (_currentActTarget.pathTarget != null)
            {
                if (walker == null)
                {
                    walker = _actorGameObject.AddComponent<PathWalker>();
                }
                walker.SetNodes(_currentActTarget.pathTarget.node, _currentActTarget.pathTarget.node);
                position = _currentActTarget.pathTarget.node.transform.position;
            }
            else
            {
                if (walker != null)
                {
                    walker.SetNodes(null, null);
                }
                position = GridTransformPosition(_currentActTarget.position);
            }

            var movement = _actorGameObject.GetComponent<Movement>();
            if (movement != null)
            {
                movement.Stop();
            }
            _actorGameObject.transform.position = position;
        }

        // Only the first queued emote is played, or ambient when there is none, with the last
        // argument of PlaySequence set to true. The duration it reports is not used.
        var emote = "";
        if (_emotes.Count > 0)
        {
            emote = _emotes.Dequeue();
        }
        if (_actor != null)
        {
            float duration;
            var emotes = new Queue<string>();
            if (emote != "")
            {
                emotes.Enqueue(emote);
            }
            else
            {
                emotes.Enqueue("ambient");
            }
            _actor.PlaySequence(emotes, out duration, true);
        }
        // Seating reads _currentActTarget, which Skip leaves untouched when the actor stays in
        // place. In that case nothing is seated unless an earlier Move set it.
        HandleSit(_actor);

        base.Skip();
    }

    /// <summary>
    /// Clears missingAnimation, then walks the whole route. The callback seats the actor and starts
    /// the emotes only when Move's queue is empty.
    /// </summary>
    void Act()
    {
        _actor.missingAnimation = null;
        Move(_actorGameObject, _places, () =>
            {
                HandleSit(_actor);
                PlayEmotes();
            });
    }

    /// <summary>
    /// Sits the actor only when the last reached target is a path target with a seat set; plain
    /// positions never seat it.
    /// </summary>
    private void HandleSit(Actor actor)
    {
        if (_currentActTarget.pathTarget != null)
        {
            var chair = _currentActTarget.pathTarget.seat;
            if (chair != null)
            {
                chair.Sit(actor);
            }
        }
    }

    /// <summary>
    /// Recursive walk: each call takes one target, and every arrival callback calls Move again with
    /// the same queue until it is empty, when callback runs. With places A and B the chain is
    /// Move(A), arrival, Move(B), arrival, Move(empty), callback. A target that already equals the
    /// actor's position is passed over in the same frame.
    /// </summary>
    protected void Move(GameObject actorGameObject, Queue<ActTarget> places, Action callback)
    {
        if (places.Count <= 0)
        {
            callback();
        }
        else
        {
            _currentActTarget = places.Dequeue();
            // With no global animation, _movementAnimations is dequeued once per place, so it
            // needs at least as many entries as _places or Dequeue throws
            // InvalidOperationException.
            if (_globalMovemenetAnimation != "")
            {
                _currentMovementAnimation = _globalMovemenetAnimation;
            }
            else
            {
                _currentMovementAnimation = _movementAnimations.Dequeue();
            }

            _currentTargetPosition = GridTransformPosition(_currentActTarget.position);

            // Check if actor has path walker component
            var walkers = _actorGameObject.GetComponents<PathWalker>();
            PathWalker walker = null; ;
            // The loop keeps the last enabled PathWalker. Disabled walkers are ignored, and when
            // several are enabled the final one wins.
            foreach (var item in walkers)
            {
                if (item.enabled)
                {
                    walker = item;
                }
            }

            if (_currentActTarget.pathTarget != null)
            {
                if (walker == null)
                {
                    walker = _actorGameObject.AddComponent<PathWalker>();
                }

                // A walker with no current node is set straight onto the target node, and the
                // actor then goes to that node's position through Movement. A walker already on
                // the graph walks there with WalkTo and returns, and its callback continues the
                // chain.
                if (walker.Current == null)
                {
                    walker.SetNodes(_currentActTarget.pathTarget.node, _currentActTarget.pathTarget.node);
                    _currentTargetPosition = _currentActTarget.pathTarget.node.transform.position;
                }
                else
                {
                    walker.WalkTo(_currentActTarget.pathTarget, () =>
                   {
                       Move(actorGameObject, places, callback);
                   }, null, true, _currentMovementAnimation);
                    return;
                }
            }
            else if (walker != null)
            {
                // Plain positions take the walker off the graph by clearing both of its nodes.
                walker.SetNodes(null, null);
            }

            // Unity's Vector3 equality allows a tiny tolerance, so a target that is effectively
            // reached moves on to the next place without waiting for any component.
            if (_currentTargetPosition == actorGameObject.transform.position)
            {
                Move(actorGameObject, places, callback);
                return;
            }

            // GoTo gets the animation for this hop and a callback that continues the chain from
            // the next place.
            var movement = actorGameObject.GetComponent<Movement>();
            if (movement != null)
            {
                movement.Stop();
                movement.GoTo(_currentTargetPosition, () =>
                {
                    Move(actorGameObject, places, callback);
                }, true, _currentMovementAnimation);
            }
        }
    }

    /// <summary>
    /// Maps x and y through the StoryGrid's transform with z zeroed, then adds the depth back
    /// unchanged, so grid rotation or scale never alters depth. The added depth is read from
    /// _currentActTarget, and every call here passes _currentActTarget.position, so the two agree.
    /// Example: (2, 3, -1) becomes grid.TransformPoint(2, 3, 0) with -1 added to its z.
    /// </summary>
    private Vector3 GridTransformPosition(Vector3 position)
    {
        var grid = GameObject.FindObjectOfType<StoryGrid>().transform;
        var p = position;
        p.z = 0;
        var pos = grid.TransformPoint(p);
        pos.z += _currentActTarget.position.z;
        return pos;
    }

    /// <summary>
    /// With no emotes the actor idles through ResetActor and _emotesDuration stays 0. Otherwise the
    /// sequence plays and reports its length, with the last argument true only when there is no
    /// text. A negative _duration then takes that length: -1 with 2.5 s of emotes gives 2.5.
    /// Setting _animationsStarted lets Update run, and with no time left and no text the event
    /// finishes here.
    /// </summary>
    void PlayEmotes()
    {
        if (_emotes.Count <= 0)
        {
            StartCoroutine(ResetActor(_actor));
        }
        else
        {
            _actor.PlaySequence(_emotes, out _emotesDuration, _text == "");
        }

        if (_duration < 0)
        {
            _duration = _emotesDuration;
        }

        _animationsStarted = true;
        if (_duration <= 0 && _text == "")
        {
            Finish();
        }
    }

    /// <summary>
    /// Builds the bubble from the text parameters. acb turns on auto close, and bbl and btp name a
    /// Bubble.BubbleType and a Bubble.TipType; any name that Enum.Parse rejects falls back to
    /// Simple. The bubble is shown through the actor's BubbleSpeaker and kept in _bubble so Update
    /// can hide it.
    /// </summary>
    private void DisplayBubble(object bubbleContent)
    {
        _autoCloseBubble = _textParams.ContainsKey("acb");

        //Bubble
        var bubbleType = Bubble.BubbleType.Simple;
        if (_textParams.ContainsKey("bbl"))
        {
            try
            {
                bubbleType = (Bubble.BubbleType)Enum.Parse(typeof(Bubble.BubbleType), _textParams["bbl"]);
            }
            catch
            {
                bubbleType = Bubble.BubbleType.Simple;
            }
        }

        //Bubble tip
        var bubbleTip = Bubble.TipType.Simple;
        if (_textParams.ContainsKey("btp"))
        {
            try
            {
                bubbleTip = (Bubble.TipType)Enum.Parse(typeof(Bubble.TipType), _textParams["btp"]);
            }
            catch
            {
                bubbleTip = Bubble.TipType.Simple;
            }
        }

        //Direction
        var left = false;
        var up = false;

        // Case does not matter: dir:NW sets both left and up, while dir:SE sets neither.
        if (_textParams.ContainsKey("dir"))
        {
            var direction = _textParams["dir"];
            // Direction letters are Cardinal letters (for example North = N)
            left = direction.Contains("W") || direction.Contains("w");
            up = direction.Contains("N") || direction.Contains("n");
        }

        _bubble = M.UI.bubbleCanvas.ShowStoryBubble(_actorGameObject.GetComponent<BubbleSpeaker>(), bubbleContent, bubbleType, bubbleTip, left, up);
    }

    /// <summary>
    /// Does nothing until Play and PlayEmotes have run, and stops once the event is finished. When
    /// _timer reaches _emotesDuration the bubble shows once, with the vsl image if there is one,
    /// else the translated text; with neither, _animationsFinished stays false. Without text, or
    /// with acb, the event ends when _timer reaches _duration and the bubble is hidden. With text
    /// and no acb, it ends once M.LM.storyBubble is false after the bubble appears. Example: 2 s of
    /// emotes, a 5 s duration and text with acb show the bubble near 2 s and finish near 5 s.
    /// </summary>
    private void Update()
    {
        if (!started)
        {
            return;
        }
        if (!_animationsStarted)
        {
            return;
        }
        if (finished)
        {
            return;
        }
        if (!_animationsFinished)
        {
            if (_timer >= _emotesDuration)
            {
                if (_hasVisuals)
                {
                    //Show speech visuals
                    var visualName = _textParams["vsl"];
                    var image = _actor.GetSpeechVisualsSprite(visualName);
                    DisplayBubble(image);
                    _animationsFinished = true;
                }
                else
                {
                    if (_hasText)
                    {
                        var text = M.LANG[_text];
                        DisplayBubble(text);
                        _animationsFinished = true;
                    }
                }
            }
        }

        if ((!_hasText || _autoCloseBubble) && _timer >= _duration)
        {
            if (_bubble != null)
            {
                _bubble.HideBubble();
                // storyBubble stays true while any bubble remains on the canvas.
                M.LM.storyBubble = M.UI.bubbleCanvas.bubbles.Count > 0;
            }
            Finish();
        }
        else
        {
            if (_hasText && _animationsFinished)
            {
                if (!M.LM.storyBubble)
                {
                    Finish();
                }
            }
        }
        // The timer advances after the checks, so the first frame tests with 0.
        _timer += Time.deltaTime;
    }

    /// <summary>
    /// Splits on @ into entries, then splits each entry on : and keeps only entries with exactly
    /// one colon. "bbl:Shout@dir:NW" gives bbl to Shout and dir to NW, while a bare "acb" is
    /// dropped. A repeated key makes Dictionary.Add throw ArgumentException.
    /// </summary>
    private Dictionary<string, string> GetTextParams(string textModifier)
    {
        var textParams = new Dictionary<string, string>();

        var split = textModifier.Split('@');
        foreach (var item in split)
        {
            var parameters = item.Split(':');
            if (parameters.Length == 2)
            {
                var param = parameters[0];
                var value = parameters[1];
                textParams.Add(param, value);
            }
        }

        return textParams;
    }

    /// <summary>
    /// Puts the actor in its idle state, then yields one frame.
    /// </summary>
    IEnumerator ResetActor(Actor actor)
    {
        actor.Idle();
        yield return null;
    }
}
