using System.Collections.Generic;
using Jboy;
using UnityEngine;
using Xunit;

// Saving and loading tracks (JSON) and sending track pieces to clients (BitStream) rest on the
// codecs that SerializationHelper registers.
public class SerializationTests
{
	static TrackElementGeneratedData Generated()
	{
		List<TrackAttachmentType> attachments = new List<TrackAttachmentType> { TrackAttachmentType.Tunnel };
		TrackElementGeneratedData element = new TrackElementGeneratedData(30f, -5.5f, 12f, 120f, TrackShapeType.NarrowWall,
			new Vector3(1f, 2.25f, -3f), Quaternion.Euler(0f, 90f, 10f), TrackDirection.Backward, attachments);
		element.hasPillar = true;
		return element;
	}

	static void AssertSameElement(TrackElementData expected, TrackElementData actual)
	{
		Assert.Equal(expected.GetType(), actual.GetType());
		Assert.Equal(expected.position, actual.position);
		Assert.Equal(expected.rotation, actual.rotation);
		Assert.Equal(expected.startShape, actual.startShape);
		Assert.Equal(expected.endShape, actual.endShape);
		Assert.Equal(expected.direction, actual.direction);
		Assert.Equal(expected.hasPillar, actual.hasPillar);
		Assert.Equal(expected.attachments, actual.attachments);
	}

	[Fact]
	public void TrackDataSurvivesAJsonRoundTrip()
	{
		SerializationHelper.Init();
		TrackData track = new TrackData();
		TrackElementGeneratedData generated = Generated();
		TrackElementPrefabData prefab = new TrackElementPrefabData();
		prefab.prefabType = TrackPrefabType.Narrow;
		prefab.startShape = TrackShapeType.Medium;
		prefab.endShape = TrackShapeType.NarrowWall;
		prefab.direction = TrackDirection.Forward;
		prefab.position = new Vector3(0f, 0f, 40f);
		track.trackElementsData.Add(generated);
		track.trackElementsData.Add(prefab);
		EnvironmentObjectData rock = new EnvironmentObjectData();
		rock.type = EnvironmentObjectType.Boost;
		rock.position = new Vector3(5f, 0f, 7f);
		rock.rotation = Quaternion.Euler(0f, 45f, 0f);
		rock.scale = new Vector3(2f, 2f, 2f);
		track.environmentObjectData.Add(rock);
		track.medalTimes = new float[] { 20.5f, 16f, 13.25f };

		TrackData loaded = Json.Deserialize<TrackData>(Json.Serialize(track));

		Assert.Equal(2, loaded.trackElementsData.Count);
		AssertSameElement(generated, loaded.trackElementsData[0]);
		TrackElementGeneratedData loadedGenerated = (TrackElementGeneratedData)loaded.trackElementsData[0];
		Assert.Equal(new[] { 30f, -5.5f, 12f, 120f }, new[] { loadedGenerated.angle, loadedGenerated.slope, loadedGenerated.torque, loadedGenerated.length });
		AssertSameElement(prefab, loaded.trackElementsData[1]);
		Assert.Equal(TrackPrefabType.Narrow, ((TrackElementPrefabData)loaded.trackElementsData[1]).prefabType);
		EnvironmentObjectData loadedRock = Assert.Single(loaded.environmentObjectData);
		Assert.Equal(rock.type, loadedRock.type);
		Assert.Equal(rock.position, loadedRock.position);
		Assert.Equal(rock.rotation, loadedRock.rotation);
		Assert.Equal(rock.scale, loadedRock.scale);
		Assert.Equal(track.medalTimes, loaded.medalTimes);
	}

	[Fact]
	public void TrackElementDataSurvivesABitStream()
	{
		SerializationHelper.Init();
		TrackElementGeneratedData element = Generated();
		uLink.BitStream stream = new uLink.BitStream(false);

		stream.Write<TrackElementData>(element);
		TrackElementData received = stream.Read<TrackElementData>();

		AssertSameElement(element, received);
		Assert.Equal(element.length, ((TrackElementGeneratedData)received).length);
		Assert.Equal(element.torque, ((TrackElementGeneratedData)received).torque);
	}
}
