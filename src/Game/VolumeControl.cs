/*
 * Switches the playlist master volume between 1 and 0 with a two-state machine, On and Off. Each
 * state holds an action that sets the volume to its target over a 0.5 duration, timed by the named
 * time reference. The machine starts in On. TurnOn and TurnOff send the events that move between
 * the states, and Update passes the per-frame tick to the machine. The property reads and writes
 * the volume directly, outside the machine.
 */
using Common.Fsm;

namespace Game {
    public class VolumeControl {
        private const string ON = "On";
        private const string TURN_ON = "TurnOn";
        private const string TURN_OFF = "TurnOff";
        
        private Fsm fsm;
        private float TWEEN_DURATION = 0.5f;

        public VolumeControl(string timeReferenceName) {
            this.PrepareFsm(timeReferenceName);
        }

        private void PrepareFsm(string timeReferenceName) {
            this.fsm = new Fsm("VolumeControl");
            
            FsmState onState = this.fsm.AddState(ON);
            FsmState offState = this.fsm.AddState("Off");
            
            // Both fades are timed with the given time reference.
            SetPlaylistMasterVolumeByDuration onAction = new SetPlaylistMasterVolumeByDuration(onState, timeReferenceName);
            onAction.Init(1f, this.TWEEN_DURATION);
            onState.AddAction(onAction);
            
            SetPlaylistMasterVolumeByDuration offAction = new SetPlaylistMasterVolumeByDuration(offState, timeReferenceName);
            offAction.Init(0f, this.TWEEN_DURATION);
            offState.AddAction(offAction);
            
            // Only these two transitions exist, so TurnOff while Off or TurnOn while On has no
            // matching transition in this machine.
            onState.AddTransition(TURN_OFF, offState);
            offState.AddTransition(TURN_ON, onState);
            
            this.fsm.Start(ON);
        }

        public void Update() {
            this.fsm.Update();
        }

        public void TurnOn() {
            this.fsm.SendEvent(TURN_ON);
        }

        public void TurnOff() {
            this.fsm.SendEvent(TURN_OFF);
        }

        public float PlaylistMasterVolume {
            get {
                return MasterAudio.PlaylistMasterVolume;
            } set {
                MasterAudio.PlaylistMasterVolume = value;
            }
        }
    }
}
