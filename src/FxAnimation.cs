/*
 * Drives simple looping motion on its own transform every frame, using flags that each switch on
 * an independent effect. The effects are a constant spin, a sine swing of the Z angle, a sine
 * pulse of uniform scale and a sine bob of world Y. Each sine effect maps a min/max pair to an
 * amplitude and a centre, then evaluates amplitude * sin(time * frequency + phase) + centre, so
 * the value sweeps between min and max. The effects run in a fixed order within Update, so later
 * ones overwrite values set by earlier ones.
 */
using UnityEngine;

public class FxAnimation : MonoBehaviour {

    public bool useRotate;
    public float rotateValue;

    public bool useRotateSwing;
    public float freqRotSwing = 1f;
    public float minRotSwing;
    public float maxRotSwing = 1f;
    public float offsetRotSwing;
    private float _ampRotSwing;
    private float _lastMinRotSwing = -0.9999f;
    private float _lastMaxRotSwing = 0.9999f;
    private float _calcOffsetRotSwing;

    public bool useScale;
    public float frequencyScale = 1f;
    public float minScale;

    public float maxScale = 1f;
    public float scaleOffset;
    private float amplitudeScale;
    private float _lastMinScale = -0.9999f;
    private float _lastMaxScale = 0.9999f;
    private float _offsetScale;

    public bool useMoveY;
    public float frequencyMoveY = 1f;
    public float minMoveY;

    public float maxMoveY = 1f;
    private float amplitudeMoveY;
    private float _lastMinMoveY = -0.9999f;
    private float _lastMaxMoveY = 0.9999f;
    private float _offsetMoveY;

    void Update()
    {   
        // The spin is applied per frame without Time.deltaTime, so rotateValue is in degrees per
        // frame; it is negated before being passed to Rotate.
        if( this.useRotate )
        {
            transform.Rotate( new Vector3(0,0,rotateValue * -1f) );
        }
        if( this.useRotateSwing )
        {
            // ( Max - Min ) / 2
            if( this.minRotSwing != this._lastMinRotSwing || this.maxRotSwing != this._lastMaxRotSwing )
            {
                // Half the range gives the amplitude and the midpoint gives the centre; for
                // example min -30 and max 30 give amplitude 30 and centre 0, so the angle swings
                // between -30 and 30.
                this._ampRotSwing = (this.maxRotSwing - this.minRotSwing) * .5f;
                // ( Max + Min ) / 2
                this._calcOffsetRotSwing = (this.maxRotSwing + this.minRotSwing) * .5f;
            }
            
            float zAngle = this._ampRotSwing * Mathf.Sin(Time.time * this.freqRotSwing + this.offsetRotSwing) + this._calcOffsetRotSwing;
            
            // This assigns an absolute rotation, so when useRotate is also on, this replaces the
            // spin applied earlier in the same frame.
            this.transform.rotation = Quaternion.Euler(new Vector3 (0, 0, zAngle));
        }
        if( this.useScale )
        {
            // The cached bounds start at ±0.9999, which differ from the default min and max, so
            // the first frame always computes the amplitude and centre.
            if( this.minScale != this._lastMinScale || this.maxScale != this._lastMaxScale )
            {
                this._lastMinScale         = this.minScale;
                this._lastMaxScale         = this.maxScale;
                this.amplitudeScale        = (this.maxScale - this.minScale) * .5f;
                // With the defaults of min 0 and max 1, the amplitude is 0.5 and the centre is
                // 0.5, so the scale pulses between 0 and 1.
                this._offsetScale           = (this.maxScale + this.minScale) * .5f;
            }

            float calcScale = this.amplitudeScale * Mathf.Sin(Time.time * this.frequencyScale + this.scaleOffset) + this._offsetScale;
            this.transform.localScale = new Vector3( calcScale,calcScale );
        }

        if( this.useMoveY )
        {
            if( this.minMoveY != this._lastMinMoveY || this.maxMoveY != this._lastMaxMoveY )
            {
                this._lastMinMoveY          = this.minMoveY;
                this._lastMaxMoveY          = this.maxMoveY;
                this.amplitudeMoveY         = (this.maxMoveY - this.minMoveY) * .5f;
                this._offsetMoveY           = (this.maxMoveY + this.minMoveY) * .5f;
            }

            // Unlike the other effects, the bob has no phase term, so every object using it moves
            // in step for the same frequency.
            float calcMove = this.amplitudeMoveY * Mathf.Sin(Time.time * this.frequencyMoveY) + this._offsetMoveY;
            // Only Y is replaced; the current X and Z are kept, so other movement on those axes
            // still applies.
            this.transform.position = new Vector3( this.transform.position.x,calcMove,this.transform.position.z );
            
        }
    }
}
