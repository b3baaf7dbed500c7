/*
 * Groups a Thread, a System.Random and an AI as public fields.
 */
using System.Threading;

public class AIThread {
	public Thread thread;
	public System.Random random;
	
	public AI ai;
}
