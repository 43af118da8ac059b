// Stand-in for NGUI's UISlider (the real NGUI is not available here): a progress bar (value 0..1).
public class UISlider : UIProgressBar
{
}
