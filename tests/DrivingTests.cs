using UnityEngine;
using Xunit;

/// <summary>The driving scene's controls: the lever, steering, buttons, crashes, dirt and the save of the bus.</summary>
public class DrivingTests
{
	DrivingScene s;

	void Start(DrivingGame.SteeringMode mode = DrivingGame.SteeringMode.Drag)
	{
		DrivingScene.New();
		s = DrivingScene.Build(mode).Start();
		s.Run(2);
	}

	Vector3 Lever(float x, float y)
	{
		return s.Screen(s.gui, s.lever.transform.position + new Vector3(x, y, 0f));
	}

	[Fact]
	public void PushingTheLeverDrivesTheBusForwardAndPullingItBackBrakesToAStop()
	{
		Start();
		s.Touch(1, Lever(-1.5f, 0.2f));
		s.Run(1);
		s.Touch(1, Lever(0f, 1.5f));
		s.Run(2f);
		Assert.Equal(1f, s.lever.GetPercentage(), 3);
		Assert.True(s.car.GetVelocity() > 5f);
		Assert.True(s.bus.transform.position.z > 3f);
		Assert.Equal(0f, s.bus.transform.position.y, 2);

		s.Touch(1, Lever(-1.5f, -0.5f));
		s.Run(1);
		s.Lift(1);
		s.Run(1);
		Assert.True(Scene.RunUntil(() => s.car.GetVelocity() == 0f, 5f));
	}
}
